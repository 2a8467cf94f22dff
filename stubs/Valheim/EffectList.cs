// Stand-in for Valheim's EffectList: visual and sound effects played at a point (nothing is shown; each play is counted).
using UnityEngine;

public class EffectList
{
    public int m_played;

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        m_played++;
        return new GameObject[0];
    }
}

// Stand-in for Valheim's PrivateArea: a ward; a point inside an active ward the player is not permitted on is closed to them.
using System.Collections.Generic;
using UnityEngine;

public class PrivateArea : MonoBehaviour
{
    public float m_radius = 32f;
    public bool m_active = true;
    public readonly List<long> m_permitted = new List<long>();

    public static bool CheckAccess(Vector3 point, float radius, bool flash, bool wardCheck)
    {
        long me = Game.instance != null ? Game.instance.GetPlayerProfile().GetPlayerID() : 0L;
        foreach (PrivateArea area in Object.FindObjectsByType<PrivateArea>(FindObjectsSortMode.None))
        {
            if (area.m_active && Vector3.Distance(area.transform.position, point) <= area.m_radius + radius && !area.m_permitted.Contains(me)) return false;
        }
        return true;
    }
}

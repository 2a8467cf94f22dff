// Stand-in for Valheim's Character: a living creature with health.
using UnityEngine;

public class Character : MonoBehaviour
{
    public float m_health = 100f;

    public bool IsDead() => m_health <= 0f;
}

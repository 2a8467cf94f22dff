// Stand-in for Valheim's Minimap: the large map, open or not.
using UnityEngine;

public class Minimap : MonoBehaviour
{
    public static bool m_open;

    public static bool IsOpen() => m_open;
}

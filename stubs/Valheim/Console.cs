// Stand-in for Valheim's Console: the developer console, open or not.
using UnityEngine;

public class Console : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

// Stand-in for Valheim's Menu: the game menu (Esc), open or not.
using UnityEngine;

public class Menu : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

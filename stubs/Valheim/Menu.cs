// Stand-in for Valheim's Menu: the game menu (Esc), open or not.
using UnityEngine;

public class Menu : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) m_visible = !m_visible;
    }
}

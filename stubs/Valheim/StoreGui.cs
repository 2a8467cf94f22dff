// Stand-in for Valheim's StoreGui: the trader's window, open or not.
using UnityEngine;

public class StoreGui : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

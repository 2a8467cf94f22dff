// Stand-in for Valheim's TextInput: the text-entry dialog, open or not.
using UnityEngine;

public class TextInput : MonoBehaviour
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

// Stand-in for Valheim's MessageHud: the on-screen messages; each one shown is kept in m_shown.
using System.Collections.Generic;
using UnityEngine;

public class MessageHud : MonoBehaviour
{
    public static MessageHud instance { get; private set; }

    public readonly List<string> m_shown = new List<string>();

    public enum MessageType { TopLeft = 1, Center = 2 }

    private void Awake()
    {
        instance = this;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        m_shown.Add(type + ": " + text);
    }
}

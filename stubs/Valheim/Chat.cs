// Stand-in for Valheim's Chat: the chat window, and whether it is being typed into.
using UnityEngine;

public class Chat : MonoBehaviour
{
    public static Chat instance { get; private set; }

    public bool m_hasFocus;

    private void Awake()
    {
        instance = this;
    }

    public bool HasFocus() => m_hasFocus;
}

// Stand-in for Valheim's DLCMan: which downloadable content is installed.
using System.Collections.Generic;
using UnityEngine;

public class DLCMan : MonoBehaviour
{
    public static DLCMan instance { get; private set; }

    public readonly HashSet<string> m_installed = new HashSet<string>();

    private void Awake()
    {
        instance = this;
    }

    public bool IsDLCInstalled(string name) => name.Length == 0 || m_installed.Contains(name);
}

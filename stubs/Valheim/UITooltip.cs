// Stand-in for Valheim's UITooltip: the tooltip text of a UI element.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
    public string m_text = "";
}

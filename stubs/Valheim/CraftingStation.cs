// Stand-in for Valheim's CraftingStation: a workbench or forge, with the skill its crafts use and the range it allows building in.
using UnityEngine;

public class CraftingStation : MonoBehaviour
{
    public string m_name = "$piece_workbench";
    public bool m_upgrader;
    public Skills.SkillType m_craftingSkill = Skills.SkillType.Crafting;
    public float m_rangeBuild = 20f;

    public static CraftingStation HaveBuildStationInRange(string name, Vector3 point)
    {
        foreach (CraftingStation station in Object.FindObjectsByType<CraftingStation>(FindObjectsSortMode.None))
        {
            if (station.m_name == name && Vector3.Distance(station.transform.position, point) <= station.m_rangeBuild) return station;
        }
        return null;
    }
}

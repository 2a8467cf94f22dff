// Stand-in for Valheim's GlobalKeys: world-wide switches.
public enum GlobalKeys
{
    NoBuildCost = 0, NoCraftCost = 1, NoWorkbench = 2
}

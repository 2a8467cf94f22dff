namespace GallanexLink
{
    /// <summary>What a crafting ticket is for.</summary>
    public enum CraftPurpose : byte { Craft = 0, Upgrade = 1, Build = 2, None = 3 }
}

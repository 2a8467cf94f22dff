// Stand-in for the game's localization (I2.Loc): the one term the mod shows, in English.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static class System_SkillSelect
        {
            public static string EffectSelect => "Choose an effect";
        }
    }
}

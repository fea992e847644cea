// Stand-in for UnpatchSelf, which the mod loader's fork of Harmony adds to Lib.Harmony.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}

/*
 * Hooks Humanoid.Awake to force the loadout of friendly skeletons. The prefix notes whether this
 * client owns the object and its stored seed is still 0. The postfix, for that case and a
 * non-Random mode, searches seeds from 1 to MaxSeed. For each seed it replays the shield and
 * weapon draws and keeps the first seed whose picks fit the mode. That seed is then written to the
 * instance field and to the object's ZDO.
 */
using HarmonyLib;
using UnityEngine;

namespace SkeletonPick
{
    [HarmonyPatch(typeof(Humanoid), "Awake")]
    internal static class SeedPatch
    {
        private const int MaxSeed = 10000;
        private static readonly int SkeletonHash = StringExtensionMethods.GetStableHashCode("Skeleton_Friendly");
        private static readonly AccessTools.FieldRef<Humanoid, int> SeedField =
            AccessTools.FieldRefAccess<Humanoid, int>("m_seed");

        /// <summary>
        /// Taken before the original Awake runs, so the postfix knows whether the seed was unset at
        /// that point.
        /// </summary>
        private static void Prefix(Humanoid __instance, out bool __state)
        {
            var nview = __instance.GetComponent<ZNetView>();
            __state = nview != null && nview.IsValid() && nview.IsOwner()
                && nview.GetZDO().GetInt(ZDOVars.s_seed, 0) == 0;
        }

        private static void Postfix(Humanoid __instance, bool __state)
        {
            if (!__state || Plugin.Mode == "Random") return;
            if (Utils.GetPrefabName(__instance.gameObject).GetStableHashCode() != SkeletonHash) return;

            string mode = Plugin.Mode;
            // Seeds start at 1, so 0 can only mean that no seed matched.
            int seed = Find(__instance, mode);
            if (seed == 0)
            {
                Plugin.Log.LogWarning($"No seed found for mode {mode}, leaving vanilla loadout");
                return;
            }

            // Writes the field and the ZDO entry so that both hold the same chosen seed.
            SeedField(__instance) = seed;
            __instance.GetComponent<ZNetView>().GetZDO().Set(ZDOVars.s_seed, seed, true);
            Plugin.Log.LogInfo($"Summon mode {mode}, seed {seed}");
        }

        private static int Find(Humanoid h, string mode)
        {
            GameObject[] weapons = h.m_randomWeapon;
            GameObject[] shields = h.m_randomShield;
            if (weapons == null || weapons.Length == 0) return 0;

            // Replay the vanilla RNG sequence without disturbing the global stream.
            Random.State saved = Random.state;
            try
            {
                // Each spawn costs up to MaxSeed reseeds when nothing matches.
                for (int seed = 1; seed <= MaxSeed; seed++)
                {
                    Random.InitState(seed);
                    string shield = null;
                    // The shield is drawn before the weapon because each Range call consumes RNG
                    // state; reversing the order would change which seed matches.
                    if (shields != null && shields.Length > 0)
                    {
                        GameObject s = shields[Random.Range(0, shields.Length)];
                        // Destroyed or empty array entries yield null names, and a null weapon
                        // never matches.
                        shield = s ? s.name : null;
                    }
                    GameObject w = weapons[Random.Range(0, weapons.Length)];
                    string weapon = w ? w.name : null;

                    if (Matches(mode, weapon, shield)) return seed;
                }
                return 0;
            }
            finally
            {
                // Restores the global stream on every exit, including a matched return or an
                // exception.
                Random.state = saved;
            }
        }

        private static bool Matches(string mode, string weapon, string shield)
        {
            if (weapon == null) return false;
            switch (mode)
            {
                case "Archer":
                    // Case-sensitive substring test on the prefab name.
                    return weapon.Contains("bow");
                case "SwordWood":
                    return weapon.Contains("sword") && shield == "ShieldWood";
                case "SwordBronze":
                    return weapon.Contains("sword") && shield == "ShieldBronzeBuckler";
            }
            // Random or any unknown mode never matches, so Find returns 0.
            return false;
        }
    }
}

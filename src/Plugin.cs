/*
 * Reads a loadout mode from the plugin's config file, watches that file for edits and shows a
 * centred, localised message when the effective mode changes. Awake binds the setting, records the
 * file's write time and the starting mode, then applies the Harmony patches. Update polls every
 * half second and re-parses the file only when its write time has moved. The static Mode property
 * is what the spawn patch reads, so a change takes effect from the next summon. Any value outside
 * Modes is treated as Random.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace SkeletonPick
{
    [BepInPlugin(Guid, Name, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "zenmeria.SkeletonPick";
        public const string Name = "SkeletonPick";
        public const string Version = "1.0.0";

        internal static ManualLogSource Log;
        internal static ConfigEntry<string> ModeEntry;
        /// <summary>
        /// Normalised on every read, so a null entry before Awake binds it, or a hand-edited
        /// unknown value, yields "Random".
        /// </summary>
        internal static string Mode => Normalize(ModeEntry?.Value);

        private static readonly string[] Modes = { "Random", "Archer", "SwordWood", "SwordBronze" };

        private Harmony _harmony;
        private DateTime _configWrite;
        private float _nextPoll;
        private string _lastMode;

        /// <summary>
        /// Exact, case-sensitive match, so "archer" becomes "Random". The warning is opt-in, which
        /// keeps the per-spawn reads through Mode silent.
        /// </summary>
        private static string Normalize(string value, bool warn = false)
        {
            foreach (string m in Modes)
                if (m == value) return m;
            if (warn) Log.LogWarning($"Unknown Mode '{value}', using Random");
            return "Random";
        }

        private void Awake()
        {
            Log = Logger;
            ModeEntry = Config.Bind("General", "Mode", "Random",
                new ConfigDescription("Loadout of summoned Dead Raiser skeletons.",
                    new AcceptableValueList<string>(Modes)));

            // With this off, assigning a value to an entry does not rewrite the file.
            Config.SaveOnConfigSet = false;
            // Records the startup write time so the first poll does not reload a file that has not
            // changed.
            _configWrite = WriteTime();
            // Seeded from the loaded value, so only later edits produce a message.
            _lastMode = Normalize(ModeEntry.Value, warn: true);

            _harmony = new Harmony(Guid);
            _harmony.PatchAll();
        }

        private void OnDestroy()
        {
            // Removes every patch registered under Guid. The null check covers an Awake that never
            // got as far as creating the instance.
            _harmony?.UnpatchSelf();
        }

        private DateTime WriteTime()
        {
            string path = Config.ConfigFilePath;
            // A missing file gives default(DateTime). If the file appears later, its write time
            // differs, which triggers a reload.
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : default;
        }

        private void Update()
        {
            // Uses unscaled time so polling keeps going when the time scale is zero.
            if (Time.unscaledTime < _nextPoll) return;
            _nextPoll = Time.unscaledTime + 0.5f;

            // Cheap check: a single File.Exists + GetLastWriteTimeUtc,
            // no parsing unless the file actually changed.
            DateTime write = WriteTime();
            if (write == _configWrite) return;
            _configWrite = write;

            // A file saved again with the same mode passes the write-time check but stops at the
            // comparison below.
            Config.Reload();
            string mode = Normalize(ModeEntry.Value, warn: true);
            if (mode == _lastMode) return;
            _lastMode = mode;

            Log.LogInfo($"Mode changed to {mode}");
            // The log line is always written, but the on-screen message needs both a local player
            // and the HUD.
            if (Player.m_localPlayer != null && MessageHud.instance != null)
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    Text.T("Skeletons: ", "Esqueletos: ") + Label(mode));
        }

        private static string Label(string mode)
        {
            switch (mode)
            {
                case "Archer": return Text.T("Archer", "Arquero");
                case "SwordWood": return Text.T("Sword + ", "Espada + ") + ItemName("ShieldWood");
                case "SwordBronze": return Text.T("Sword + ", "Espada + ") + ItemName("ShieldBronzeBuckler");
                default: return Text.T("Random", "Aleatorio");
            }
        }

        private static string ItemName(string prefab)
        {
            ItemDrop item = ObjectDB.instance?.GetItemPrefab(prefab)?.GetComponent<ItemDrop>();
            // Falls back to the raw prefab name when ObjectDB is not ready or the prefab has no
            // ItemDrop.
            return item == null ? prefab : Localization.instance.Localize(item.m_itemData.m_shared.m_name);
        }
    }
}

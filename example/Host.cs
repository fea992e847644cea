// The host's part: the game's world, the plugin, about ten Updates a second and typed summons.
using System;
using System.Threading.Tasks;
using SkeletonPick;
using UnityEngine;

public static class Host
{
    public static void SetUpWorld(string language)
    {
        // Only the exact string "Spanish" selects Spanish names; any other language, including
        // "spanish", gets the English ones.
        bool spanish = language == "Spanish";
        Localization.instance = new Localization { m_language = language };
        Localization.instance.m_words["$shield_wood"] = spanish ? "Escudo de madera" : "Wood shield";
        Localization.instance.m_words["$shield_bronze"] = spanish ? "Broquel de bronce" : "Bronze buckler";
        // Only the two shields are registered, each found by prefab name and carrying a token that
        // Localization turns into a display name.
        ObjectDB.instance = new ObjectDB { m_items = { Item("ShieldWood", "$shield_wood"), Item("ShieldBronzeBuckler", "$shield_bronze") } };
        MessageHud.instance = new MessageHud();
        Player.m_localPlayer = new Player();
    }

    // The setup runs on the new skeleton before the game's Awake and Start reach it.
    public static Humanoid Summon(Action<Humanoid> setup = null)
    {
        var skeleton = new GameObject("Skeleton_Friendly(Clone)");
        skeleton.AddComponent<ZNetView>();
        Humanoid humanoid = skeleton.AddComponent<Humanoid>();
        humanoid.m_randomWeapon = Prefabs("skeleton_bow", "skeleton_sword", "skeleton_mace");
        humanoid.m_randomShield = Prefabs("ShieldWood", "ShieldBronzeBuckler");
        // This runs before Awake, so a seed the setup writes to the ZDO is nonzero and
        // Humanoid.Awake keeps it instead of drawing one.
        setup?.Invoke(humanoid);
        skeleton.SendMessage("Awake");
        // Start needs Awake first: it seeds Random with the seed Awake fixed, then picks the
        // shield and weapon from it.
        skeleton.SendMessage("Start");
        return humanoid;
    }

    public static GameObject[] Prefabs(params string[] names) => Array.ConvertAll(names, name => new GameObject(name));

    private static GameObject Item(string name, string token)
    {
        var item = new GameObject(name);
        item.AddComponent<ItemDrop>().m_itemData.m_shared.m_name = token;
        return item;
    }

    private static void Main(string[] args)
    {
        SetUpWorld(args.Length > 0 ? args[0] : "English");
        var host = new GameObject("SkeletonPick");
        Plugin plugin = host.AddComponent<Plugin>();
        host.SendMessage("Awake");
        Console.WriteLine($"Config file: {plugin.Config.ConfigFilePath}; type summon or quit.");

        // ReadLine runs on a pool thread so the loop can keep sending Update while no line has
        // arrived.
        Task<string> line = Task.Run(Console.ReadLine);
        while (true)
        {
            // Each wait gives up after 100 ms, which paces the Updates; a line that does arrive is
            // handled and then followed by one Update as well.
            if (line.Wait(100))
            {
                // A null line means input has ended, which stops the loop instead of reading
                // forever.
                if (line.Result == null || line.Result == "quit") break;
                if (line.Result == "summon")
                {
                    Humanoid skeleton = Summon();
                    Console.WriteLine($"Summoned {skeleton.m_weapon.name} + {skeleton.m_shield.name}");
                }
                line = Task.Run(Console.ReadLine);
            }
            host.SendMessage("Update");
        }
        host.SendMessage("OnDestroy");
    }
}

// Tests share statics and Harmony patches, so they stay in one class, which runs them in turn.
using System;
using System.IO;
using SkeletonPick;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own temp directory, captured
/// output and host, and Dispose sends that host OnDestroy.
/// </summary>
public class PluginTests : IDisposable
{
    /// <summary>
    /// The path is relative to the current directory and matches the one BaseUnityPlugin builds
    /// from the plugin's GUID.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/zenmeria.SkeletonPick.cfg";
    private readonly StringWriter _out = new StringWriter();
    private readonly GameObject _host = new GameObject("SkeletonPick");

    public PluginTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        // The logger and MessageHud stubs both print to Console, so their lines land in _out for
        // the asserts.
        Console.SetOut(_out);
    }

    public void Dispose() => _host.SendMessage("OnDestroy");

    private void Load(string mode = null, string language = "English")
    {
        Host.SetUpWorld(language);
        // The file is written before Awake so Bind reads this mode; with null no file exists, so
        // the default is used and Save writes it.
        if (mode != null) Write(mode);
        _host.AddComponent<Plugin>();
        _host.SendMessage("Awake");
    }

    // Saves the file as a later edit would, then lets the plugin poll it.
    private void Edit(string mode)
    {
        Write(mode);
        // A write time a minute ahead is later than any earlier one, even when both writes fall in
        // one clock tick.
        File.SetLastWriteTimeUtc(ConfigPath, DateTime.UtcNow.AddMinutes(1));
        _host.SendMessage("Update");
    }

    private static void Write(string mode)
    {
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText(ConfigPath, $"[General]\nMode = {mode}\n");
    }

    // The seed that the game's own Awake draws next.
    private static int GameSeed()
    {
        // Trace: seed 7, draw the value Humanoid.Awake would draw with Range(1, int.MaxValue),
        // then seed 7 again so that Awake draws the same value.
        Random.InitState(7);
        int seed = Random.Range(1, int.MaxValue);
        Random.InitState(7);
        return seed;
    }

    private static int Seed(Humanoid humanoid) => humanoid.GetComponent<ZNetView>().GetZDO().GetInt(ZDOVars.s_seed, 0);

    [Fact]
    public void Load_WritesRandomMode_AndSummonsKeepTheGameSeed()
    {
        Load();
        Assert.Contains("Mode = Random", File.ReadAllText(ConfigPath));
        // GameSeed runs before Summon, so its reseed is in place when Awake draws.
        Assert.Equal(GameSeed(), Seed(Host.Summon()));
    }

    [Fact]
    public void EditedMode_IsLoggedAndShownCentred()
    {
        Load();
        Edit("Archer");
        Assert.Contains("Mode changed to Archer", _out.ToString());
        Assert.Contains("[Center] Skeletons: Archer", _out.ToString());
    }

    [Theory]
    [InlineData("Archer", "bow", null)]
    [InlineData("SwordWood", "sword", "ShieldWood")]
    [InlineData("SwordBronze", "sword", "ShieldBronzeBuckler")]
    public void Summon_GetsTheLoadoutOfTheMode(string mode, string weapon, string shield)
    {
        Load(mode);
        Humanoid skeleton = Host.Summon();
        Assert.Contains(weapon, skeleton.m_weapon.name);
        // The Archer row passes a null shield, so only its weapon is checked.
        if (shield != null) Assert.Equal(shield, skeleton.m_shield.name);
    }

    [Fact]
    public void Unload_RemovesThePatch()
    {
        Load("Archer");
        _host.SendMessage("OnDestroy");
        // Even in Archer mode, the summon keeps the game's seed once OnDestroy has been sent.
        Assert.Equal(GameSeed(), Seed(Host.Summon()));
    }

    [Theory]
    [InlineData("Spanish", "SwordWood", "[Center] Esqueletos: Espada + Escudo de madera")]
    [InlineData("English", "SwordBronze", "[Center] Skeletons: Sword + ShieldBronzeBuckler")]
    public void Message_NamesTheShield_OrItsPrefabWhenObjectDbLacksIt(string language, string mode, string message)
    {
        Load(language: language);
        // With ObjectDB emptied for the English row, the shield lookup finds nothing, so the
        // message shows the prefab name rather than "Bronze buckler".
        if (language == "English") ObjectDB.instance.m_items.Clear();
        Edit(mode);
        Assert.Contains(message, _out.ToString());
    }

    [Theory]
    [InlineData("Random", true)]
    [InlineData("Archer", false)]
    public void NoCentredMessage_WhenModeIsUnchangedOrNoLocalPlayer(string mode, bool player)
    {
        Load();
        if (!player) Player.m_localPlayer = null;
        Edit(mode);
        // The Random row changes nothing, so nothing is logged; the Archer row logs the change but
        // shows no centred message because there is no local player.
        Assert.Equal(!player, _out.ToString().Contains("Mode changed to Archer"));
        Assert.DoesNotContain("[Center]", _out.ToString());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UnknownMode_WarnsAndActsAsRandom(bool atLoad)
    {
        // Lowercase "archer" counts as unknown, whether it is in the file at load or written by a
        // later edit.
        Load(atLoad ? "archer" : null);
        if (!atLoad) Edit("archer");
        Assert.Contains("Unknown Mode 'archer', using Random", _out.ToString());
        Assert.DoesNotContain("Mode changed", _out.ToString());
        Assert.Equal(GameSeed(), Seed(Host.Summon()));
    }

    [Theory]
    [InlineData(4242, true, "Skeleton_Friendly(Clone)")]
    [InlineData(0, false, "Skeleton_Friendly(Clone)")]
    [InlineData(0, true, "Skeleton(Clone)")]
    public void SeedSearch_LeavesStoredSeedsOtherOwnersAndOtherPrefabsAlone(int stored, bool owner, string name)
    {
        Load("Archer");
        // A stored nonzero seed must survive; otherwise the game's own draw is expected, and
        // GameSeed runs first so its reseed to 7 is in place.
        int seed = stored != 0 ? stored : GameSeed();
        Humanoid skeleton = Host.Summon(h =>
        {
            h.GetComponent<ZNetView>().GetZDO().Set(ZDOVars.s_seed, stored, true);
            h.GetComponent<ZNetView>().m_owner = owner;
            h.gameObject.name = name;
        });
        Assert.Equal(seed, Seed(skeleton));
    }

    [Fact]
    public void SeedSearch_WithNoFittingWeapon_WarnsAndKeepsTheGameSeed()
    {
        Load("Archer");
        int seed = GameSeed();
        // A list holding only a sword gives Archer mode no seed that fits.
        Humanoid skeleton = Host.Summon(h => h.m_randomWeapon = Host.Prefabs("skeleton_sword"));
        Assert.Contains("No seed found for mode Archer", _out.ToString());
        Assert.Equal(seed, Seed(skeleton));
    }

    [Fact]
    public void SeedSearch_LeavesTheRandomStateAsTheGameLeftIt()
    {
        Load("Archer");
        Random.InitState(7);
        Random.Range(1, int.MaxValue);
        Random.State afterAwake = Random.state;
        // afterAwake is the state that one draw from seed 7 leaves, as the game's Awake alone
        // would; reseeding 7 lets the real Awake start from the same point.
        Random.InitState(7);
        var skeleton = new GameObject("Skeleton_Friendly(Clone)");
        skeleton.AddComponent<ZNetView>();
        skeleton.AddComponent<Humanoid>().m_randomWeapon = Host.Prefabs("skeleton_bow");
        skeleton.SendMessage("Awake");
        Assert.Contains("Summon mode Archer", _out.ToString());
        Assert.Equal(afterAwake, Random.state);
    }
}

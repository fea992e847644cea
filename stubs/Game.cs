// Stand-in for the game's own types that the plugin and its host use.
using System.Collections.Generic;
using UnityEngine;

public static class StringExtensionMethods
{
    public static int GetStableHashCode(this string str)
    {
        int hash = 5381;
        foreach (char c in str)
            hash = hash * 33 + c;
        return hash;
    }
}

public static class ZDOVars
{
    public static readonly int s_seed = "seed".GetStableHashCode();
}

public class ZDO
{
    private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();

    public int GetInt(int hash, int defaultValue) => _ints.GetValueOrDefault(hash, defaultValue);

    public void Set(int hash, int value, bool force) => _ints[hash] = value;
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo = new ZDO();
    /// <summary>
    /// Ownership is a plain flag here; the game's ZNetView asks its ZDO who owns it.
    /// </summary>
    public bool m_owner = true;

    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_owner;
    public ZDO GetZDO() => m_zdo;
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject) => gameObject.name.Replace("(Clone)", "");
}

public class Humanoid : MonoBehaviour
{
    public GameObject[] m_randomWeapon;
    public GameObject[] m_randomShield;
    public GameObject m_weapon;
    public GameObject m_shield;
    private int m_seed;

    private void Awake()
    {
        ZDO zdo = GetComponent<ZNetView>().GetZDO();
        m_seed = zdo.GetInt(ZDOVars.s_seed, 0);
        if (m_seed != 0) return;
        m_seed = Random.Range(1, int.MaxValue);
        zdo.Set(ZDOVars.s_seed, m_seed, true);
    }

    private void Start()
    {
        Random.InitState(m_seed);
        if (m_randomShield.Length > 0)
            m_shield = m_randomShield[Random.Range(0, m_randomShield.Length)];
        m_weapon = m_randomWeapon[Random.Range(0, m_randomWeapon.Length)];
    }
}

public class Player
{
    public static Player m_localPlayer;
}

public class MessageHud
{
    public enum MessageType
    {
        Center
    }

    public static MessageHud instance;

    public void ShowMessage(MessageType type, string text) => System.Console.WriteLine($"[{type}] {text}");
}

public class ObjectDB
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
    }

    public class SharedData
    {
        public string m_name;
    }
}

public class Localization
{
    public static Localization instance;
    public string m_language;
    public Dictionary<string, string> m_words = new Dictionary<string, string>();

    public string GetSelectedLanguage() => m_language;

    /// <summary>
    /// Only a whole-string key is looked up here; the game's Localization also replaces $ tokens
    /// inside longer text.
    /// </summary>
    public string Localize(string text) => m_words.GetValueOrDefault(text, text);
}

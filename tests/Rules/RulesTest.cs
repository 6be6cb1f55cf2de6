using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using KangaServer;
using UnityEngine;

/// <summary>
/// Each rules test starts from a fresh engine, empty save data, an empty server store and the
/// default game settings (the settings manager outlives a reset; the server connection and its
/// cache start afresh, so no answer of an earlier test is served from the cache).
/// </summary>
public abstract class RulesTest : IDisposable
{
    protected RulesTest()
    {
        EngineHost.Reset();
        LocalGameServer.StorePath = Path.Combine(Path.GetTempPath(), "rules-store-" + Guid.NewGuid().ToString("N") + ".json");
        // Kept in a static like the other managers; a new one reads the (now empty) save data.
        typeof(SpillzSaveManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SpillzServer).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ApplySettings("{}");
    }

    public void Dispose()
    {
        File.Delete(LocalGameServer.StorePath);
        // Some tests seed the random numbers; later tests get unseeded ones again.
        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
    }

    /// <summary>
    /// Hands a settings JSON to the game as the settings download does.
    /// </summary>
    protected static void ApplySettings(string json)
    {
        SpillzGameSettingsManager manager = SpillzGameSettingsManager.Instance;
        S3Manager.SendReceivedGameSettingsEvent(json);
    }

    protected static void Set(object target, string field, object value)
    {
        FindField(target.GetType(), field).SetValue(target, value);
    }

    protected static T Get<T>(object target, string field)
    {
        return (T)FindField(target.GetType(), field).GetValue(target);
    }

    static FieldInfo FindField(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// The scene part that lists the cups: the level manager with the AR cup, and the theme
    /// manager with one cup item per id, in order.
    /// </summary>
    protected static void BuildCups(params string[] ids)
    {
        LevelManager levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
        Set(levelManager, "m_arCup", CupPrefab(LevelManager.AR_DEFAULT_CUP));

        InventoryItemThemeManager themes = new GameObject("Themes").AddComponent<InventoryItemThemeManager>();
        List<InventoryItemAccessor> items = Get<List<InventoryItemAccessor>>(themes, "m_items");
        foreach (string id in ids)
        {
            SpillzInventoryItemAccessor item = ScriptableObject.CreateInstance<SpillzInventoryItemAccessor>();
            item.category = "cup";
            item.clientID = id;
            item.themeItem = CupPrefab(id);
            items.Add(item);
        }
    }

    static GameObject CupPrefab(string id)
    {
        GameObject cup = EngineHost.CreatePrefab(id);
        Set(cup.AddComponent<Cup>(), "m_identifier", id);
        return cup;
    }
}

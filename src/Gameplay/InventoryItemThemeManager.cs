using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Knows every item by category and which one is equipped in each. The items come from the
/// m_items list of the manager in the scene; the first item of a category is its default, which
/// counts as equipped until the player equips another.
/// </summary>
public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
{
    private const string KEY_EQUIPPED = "equipped_item_";

    private static readonly string[] CATEGORIES = { "cup", "balls", "blocks", "background" };

    [SerializeField]
    private List<InventoryItemAccessor> m_items = new List<InventoryItemAccessor>();

    /// <summary>
    /// clientID of the equipped item by category, as saved.
    /// </summary>
    private Dictionary<string, string> m_equipped;

    protected override void Init()
    {
        m_equipped = new Dictionary<string, string>();

        foreach (string category in CATEGORIES)
        {
            m_equipped[category] = SaveDataManager.GetString(KEY_EQUIPPED + category, string.Empty);
        }
    }

    public List<InventoryItemAccessor> GetAllAccessorsOfCategory(string category)
    {
        return m_items.FindAll(item => item != null && item.category == category);
    }

    public InventoryItemAccessor GetDefaultAccessorsOfCategory(string category)
    {
        return m_items.Find(item => item != null && item.category == category);
    }

    /// <summary>
    /// The saved choice, or the default when nothing (or an item no longer listed) was saved.
    /// Null only for a category without items.
    /// </summary>
    public InventoryItemAccessor GetCurrentlyEquippeditemFromCatagory(string category)
    {
        string clientID;
        m_equipped.TryGetValue(category, out clientID);

        InventoryItemAccessor item = m_items.Find(i => i != null && i.category == category && i.clientID == clientID);

        return item != null ? item : GetDefaultAccessorsOfCategory(category);
    }

    public void EquipItem(InventoryItemAccessor item)
    {
        m_equipped[item.category] = item.clientID;
        SaveDataManager.SetString(KEY_EQUIPPED + item.category, item.clientID);
    }
}

using System;
using System.Collections.Generic;
using Core.Localisation;
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pushed over the challenge map: steps through the items of each theme category (cup, balls,
/// blocks, background) and equips them, then returns to the screen beneath.
/// </summary>
public class CustomiseScreen : UI.Screen
{
    private static readonly string[] CATEGORIES = { "cup", "balls", "blocks", "background" };

    [SerializeField]
    private Text m_title = null;
    /// <summary>
    /// The equipped item's name of each category, in CATEGORIES order.
    /// </summary>
    [SerializeField]
    private Text[] m_itemNames = null;

    private Action m_onReturn;

    public void Config(Action onReturn)
    {
        m_onReturn = onReturn;
        m_title.text = TextManager.Get("Customise.Title");
        for (int i = 0; i < CATEGORIES.Length; i++)
        {
            ShowEquippedItem(i);
        }
    }

    /// <summary>
    /// Equips the item after the equipped one in the category, the first after the last.
    /// </summary>
    public void OnNextItemPressed(string category)
    {
        InventoryItemThemeManager themeManager = MonoSingleton<InventoryItemThemeManager>.Instance;
        List<InventoryItemAccessor> items = themeManager.GetAllAccessorsOfCategory(category);
        int index = items.IndexOf(themeManager.GetCurrentlyEquippeditemFromCatagory(category));
        themeManager.EquipItem(items[(index + 1) % items.Count]);
        ShowEquippedItem(Array.IndexOf(CATEGORIES, category));
    }

    /// <summary>
    /// The screen beneath is shown again, then takes the new items (what it builds for them must
    /// be awake).
    /// </summary>
    public void OnBackPressed()
    {
        MonoSingleton<ScreenManager>.Instance.PopScreen();
        m_onReturn();
    }

    void ShowEquippedItem(int categoryIndex)
    {
        InventoryItemAccessor item = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORIES[categoryIndex]);
        m_itemNames[categoryIndex].text = TextManager.Get(item.localisationKey);
    }
}

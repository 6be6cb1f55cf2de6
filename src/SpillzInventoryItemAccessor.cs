using UnityEngine;

/// <summary>
/// Object that stores references to visual and gameplay associated with a single cup
/// </summary>
[CreateAssetMenu(menuName = "Inventory/Spillz Item")]
public class SpillzInventoryItemAccessor : InventoryItemAccessor
{
    /// <summary>
    /// SetScoreAndCup casts the equipped cup-category item to this type.
    /// </summary>
    public GameObject themeItem;
}

using UnityEngine;

/// <summary>
/// Object that stores references to visual and gameplay associated with a single ball
/// </summary>
[CreateAssetMenu(menuName = "Inventory/Spillz Item Ball")]
public class SpillzInventoryItemBall : InventoryItemAccessor
{
    /// <summary>
    /// A single ball item can reference several theme objects.
    /// </summary>
    public GameObject[] themeItemList;
}

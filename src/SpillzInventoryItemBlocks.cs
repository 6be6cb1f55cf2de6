using UnityEngine;

/// <summary>
/// Object that stores references to visual and gameplay associated with a set of blocks
/// </summary>
[CreateAssetMenu(menuName = "Inventory/Spillz Item Block")]
public class SpillzInventoryItemBlocks : InventoryItemAccessor
{
    /// <summary>
    /// Each asset holds a whole set of blocks, not one block.
    /// </summary>
    public GameObject[] blockList;
}

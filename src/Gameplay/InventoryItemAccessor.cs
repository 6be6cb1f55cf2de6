using UnityEngine;

/// <summary>
/// An item the player can equip: a cup, a ball set, a block set or a background. The subclasses
/// add the objects the item brings into play.
/// </summary>
public class InventoryItemAccessor : ScriptableObject
{
    public Sprite displayImage;
    public string localisationKey;

    /// <summary>
    /// Unique id of the item; the equipped choice is saved by it.
    /// </summary>
    public string clientID;

    /// <summary>
    /// One of "cup", "balls", "blocks" or "background".
    /// </summary>
    public string category;
}

using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Marks an int field as a layer index, so the inspector offers the layer names.
    /// </summary>
    public class LayerAttribute : PropertyAttribute
    {
    }
}

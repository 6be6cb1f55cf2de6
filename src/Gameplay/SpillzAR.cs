using Core.Utils;
using UnityEngine;

/// <summary>
/// AR support of the device and the physics material of the 3D shapes in AR levels.
/// </summary>
public class SpillzAR : MonoSingleton<SpillzAR>
{
    [SerializeField]
    private PhysicMaterial m_shapePhysicsMaterial;

    private bool m_supported;

    /// <summary>
    /// Asked once: the device's answer does not change while the game runs.
    /// </summary>
    protected override void Init()
    {
        m_supported = ARDevice.IsWorldTrackingSupported();
    }

    public bool IsArSupportedForDevice()
    {
        return m_supported;
    }

    public PhysicMaterial ShapePhysicsMaterial()
    {
        return m_shapePhysicsMaterial;
    }
}

using Core.Utils;
using UnityEngine;

/// <summary>
/// AR support of the device and the physics material AR shapes use.
/// </summary>
public class SpillzAR : MonoSingleton<SpillzAR>
{
    private PhysicMaterial m_shapeMaterial;

    public bool IsArSupportedForDevice()
    {
        return Device.DeviceCapabilities.ArSupported;
    }

    public PhysicMaterial ShapePhysicsMaterial()
    {
        if (m_shapeMaterial == null)
        {
            m_shapeMaterial = new PhysicMaterial();
        }
        return m_shapeMaterial;
    }
}

/*
 * Passes the AR camera's tracking reports from Device.DeviceCapabilities on as AREvents, answers
 * whether the device supports AR, and lends AR shapes a physics material. Init subscribes the
 * handler and OnDestroy unsubscribes it, so the static event does not call a destroyed singleton.
 */
using Core.Utils;
using UnityEngine;

/// <summary>
/// AR support of the device, the physics material AR shapes use, and the AR camera's tracking
/// reports passed on as AREvents.
/// </summary>
public class SpillzAR : MonoSingleton<SpillzAR>
{
    private PhysicMaterial m_shapeMaterial;

    protected override void Init()
    {
        Device.DeviceCapabilities.ArTracking += HandleArTracking;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Device.DeviceCapabilities.ArTracking -= HandleArTracking;
    }

    private void HandleArTracking(string what)
    {
        // Any report other than these three strings is ignored.
        switch (what)
        {
            case "surface detected":
                AREvents.SendSurfaceDetectedEvent();
                break;
            case "surface lost":
                AREvents.SendSurfaceLostEvent();
                break;
            case "platform placed":
                AREvents.SendPlatformPlacedEvent();
                break;
        }
    }

    public bool IsArSupportedForDevice()
    {
        return Device.DeviceCapabilities.ArSupported;
    }

    public PhysicMaterial ShapePhysicsMaterial()
    {
        // The material is made on the first call and then reused, so every AR shape shares one
        // instance.
        if (m_shapeMaterial == null)
        {
            m_shapeMaterial = new PhysicMaterial();
        }
        return m_shapeMaterial;
    }
}

using System;

/// <summary>
/// The device camera permission; the answer to a request comes through CameraAuthorised.
/// </summary>
public static class DeviceCamera
{
    public enum AccessStatus { NOT_DETERMINED, RESTRICTED, DENIED, AUTHORISED }

    public static event Action<bool> CameraAuthorised;

    public static AccessStatus GetCameraAuthorised()
    {
        bool? granted = Device.DeviceCapabilities.CameraGranted;
        return granted == null ? AccessStatus.NOT_DETERMINED : granted.Value ? AccessStatus.AUTHORISED : AccessStatus.DENIED;
    }

    public static void RequestCameraAuthorisation()
    {
        bool granted = Device.DeviceCapabilities.RequestCamera();
        CameraAuthorised?.Invoke(granted);
    }
}

// Stands in for the phone's AR support and its camera-permission dialog.
namespace Device
{
    /// <summary>
    /// Answers as a device without AR whose camera permission was never asked; a run or a test sets
    /// ArSupported / GrantsCamera for a device that has them.
    /// </summary>
    public static class DeviceCapabilities
    {
        public static bool ArSupported;

        /// <summary>
        /// What the person answers when the camera permission dialog is shown.
        /// </summary>
        public static bool GrantsCamera;

        /// <summary>
        /// Null until the dialog has been answered.
        /// </summary>
        public static bool? CameraGranted;

        /// <summary>What the AR camera reports: "surface detected", "surface lost" or "platform placed".</summary>
        public static event System.Action<string> ArTracking;

        public static void ReportAr(string what)
        {
            System.Console.WriteLine("[Device] AR " + what);
            ArTracking?.Invoke(what);
        }

        public static bool RequestCamera()
        {
            CameraGranted = GrantsCamera;
            System.Console.WriteLine("[Device] camera permission " + (GrantsCamera ? "granted" : "denied"));
            return GrantsCamera;
        }
    }
}

using Core.Utils;

namespace Core.Localisation
{
    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        private readonly DeviceSettings m_settings = new DeviceSettings();

        public DeviceSettings Settings
        {
            get { return m_settings; }
        }
    }

    /// <summary>
    /// The device's UI language; the stand-in device is English unless a test or the player sets it.
    /// </summary>
    public class DeviceSettings
    {
        private string m_languageCode = "en";

        public string GetLanguageCode()
        {
            return m_languageCode;
        }

        public void SetLanguageCode(string languageCode)
        {
            m_languageCode = languageCode;
        }
    }
}

using System.Globalization;
using Core.Utils;

/// <summary>
/// Settings read from the device, such as its language.
/// </summary>
public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
{
    public class DeviceSettings
    {
        private readonly string m_languageCode;

        public DeviceSettings(string languageCode)
        {
            m_languageCode = languageCode;
        }

        /// <summary>
        /// Lower case, language first, for example "en-gb" or "zh-hans"; "en" when the device
        /// names no language.
        /// </summary>
        public string GetLanguageCode()
        {
            return m_languageCode;
        }
    }

    public DeviceSettings Settings { get; private set; }

    protected override void Init()
    {
        string name = CultureInfo.CurrentUICulture.Name;
        Settings = new DeviceSettings(string.IsNullOrEmpty(name) ? "en" : name.ToLowerInvariant());
    }
}

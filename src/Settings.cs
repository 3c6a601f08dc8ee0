/// <summary>
/// App settings. Local holds what this device keeps about its reader; the others are the app's
/// remote-configurable values, kept the same way so that a stored value wins over the default.
/// </summary>
public class Settings
{
    public static class Local
    {
        public static readonly Setting<bool> IsPageGuided = new Setting<bool>("IsPageGuided", false);
        public static readonly Setting<bool> IsSoundOn = new Setting<bool>("IsSoundOn", true);
        public static readonly Setting<float> SoundVolume = new Setting<float>("SoundVolume", 1);
        public static readonly Setting<bool> IsMusicOn = new Setting<bool>("IsMusicOn", true);
        public static readonly Setting<float> MusicVolume = new Setting<float>("MusicVolume", 1);
        public static readonly Setting<string> SelectedLanguage = new Setting<string>("SelectedLanguage", "en");
        public static readonly Setting<bool> IsLanguageSelected = new Setting<bool>("IsLanguageSelected", false);
        public static readonly Setting<string> DeviceUUID = new Setting<string>("DeviceUUID", "");
        public static readonly Setting<int> FBShareCount = new Setting<int>("FBShareCount", 0);
        // Seconds.
        public static readonly Setting<float> PageRestTimeBeforeReading = new Setting<float>("PageRestTimeBeforeReading", 1f);
        public static readonly Setting<float> PageRestTimeAfterReading = new Setting<float>("PageRestTimeAfterReading", 0.5f);
        public static readonly Setting<float> PageTurnSpeed = new Setting<float>("PageTurnSpeed", 0.05f);
    }

    public static readonly Setting<string> AndroidUrl = new Setting<string>("AndroidUrl", "https://play.google.com/store/apps/developer?id=example");
    public static readonly Setting<string> IOSUrl = new Setting<string>("IOSUrl", "https://apps.apple.com/developer/example");
    public static readonly Setting<bool> AppDeprecated = new Setting<bool>("AppDeprecated", false);
    public static readonly Setting<string> AppDeprecatedMessage = new Setting<string>("AppDeprecatedMessage", "This version is no longer supported. Please update the app.");
    public static readonly Setting<string> AppDeprecatedUrl = new Setting<string>("AppDeprecatedUrl", "https://play.google.com/store/apps/details?id=com.example.picturebook");
    // Share of the book read, 0 to 1, before the reader is asked to share.
    public static readonly Setting<float> ReadingPercentageToShare = new Setting<float>("ReadingPercentageToShare", 0.5f);
    public static readonly Setting<bool> IsReleased = new Setting<bool>("IsReleased", true);
}

public class AppUtil
{
    /// <summary>
    /// A released build asks for e-mail and for shares; it is a setting, true unless turned off.
    /// </summary>
    public static bool IsReleased()
    {
        return Settings.IsReleased.Value;
    }
}

/// <summary>
/// What the reader gave the app.
/// </summary>
public class UserData
{
    public static readonly Setting<string> Email = new Setting<string>("Email", "");
}

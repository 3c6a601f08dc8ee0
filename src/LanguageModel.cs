/// <summary>
/// The strings of one language, deserialized from Language/language-data-NAME; property names match
/// the JSON keys.
/// </summary>
public class LanguageModel
{
    #region Guide
    public string GuideMenu { get; set; }
    public string GuidePage { get; set; }
    public string GuideButtonText { get; set; }
    #endregion

    #region Book
    public string AutoPlay { get; set; }
    public string ReadToMe { get; set; }
    public string ReadMyself { get; set; }
    public string Share { get; set; }
    public string MoreBooks { get; set; }
    public string Game { get; set; }
    public string AskEmail { get; set; }
    public string Replay { get; set; }
    #endregion

    #region Popups
    /// <summary>
    /// LoadPopupThankYouAfterSharing shows MessageThankForSharing of the selected language in the
    /// message popup.
    /// </summary>
    public string MessageThankForSubscription { get; set; }
    public string MessageThankForSharing { get; set; }
    public string Exit { get; set; }
    public string Restart { get; set; }
    public string YouWin { get; set; }
    public string SelectALanguage { get; set; }
    public string Message { get; set; }
    public string MessageSharing { get; set; }
    public string Close { get; set; }
    /// <summary>
    /// Inside this class, the name Settings refers to this string property and hides the Settings
    /// settings class.
    /// </summary>
    public string Settings { get; set; }
    public string ChangeLanguage { get; set; }
    #endregion
}

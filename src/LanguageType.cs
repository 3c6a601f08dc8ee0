/// <summary>
/// One entry of Language/language-list. Name picks the strings file, LocalName is shown to the reader.
/// </summary>
public class LanguageType
{
    public string Name { get; set; }
    public string LocalName { get; set; }
    public bool IsDefault { get; set; }
}

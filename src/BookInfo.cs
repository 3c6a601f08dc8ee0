/// <summary>
/// Book description deserialized from Book/book_info; property names match the JSON keys.
/// </summary>
public class BookInfo
{
    public string uuid{ get; set; }
    public string type{ get; set; }
    public bool has_audio{ get; set; }
}

/// <summary>
/// Defines BookType, the set of kinds a book can be.
/// </summary>
public class EnumCollection
{
    
    public enum BookType
    {
        story,
        topic,
        song,
        color,
        letter
    };

    
}

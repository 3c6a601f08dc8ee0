/// <summary>
/// Settings of the promotion of the maker's other apps.
/// </summary>
public class CrossPromoPopup
{
    public static class CrossPromoSettings
    {
        // Seconds between two loads of the promo list.
        public static readonly Setting<int> SyncPromoteDataInterval = new Setting<int>("SyncPromoteDataInterval", 3600);
    }
}

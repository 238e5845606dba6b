namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// The explicit values 0 to 2 fix the numeric form of each status.
    /// </summary>
    public enum PageCurrentStatus
    {
        Checkout = 0,
        Draft = 1,
        Published = 2
    }
}

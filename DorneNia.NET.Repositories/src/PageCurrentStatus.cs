namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// The explicit values fix the numeric form of each status.
    /// </summary>
    public enum PageCurrentStatus
    {
        CheckedOut = 0,
        Draft = 1,
        Published = 2,
        PendingApproval = 3
    }
}

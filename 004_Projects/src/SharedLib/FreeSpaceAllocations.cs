namespace SharedLib
{
    /// <summary>
    /// Share of the disk, in percent, kept free on a client.
    /// </summary>
    public enum FreeSpaceAllocations
    {
        Zero = 0,
        Five = 5,
        Ten = 10,
        Fifteen = 15,
        Twenty = 20,
        TwentyFive = 25,
        Thirty = 30,
    }
}

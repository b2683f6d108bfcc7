namespace MsLib.Enums
{
    /// <summary>Where a search finds its modified peptides: Local, in its own search folder.</summary>
    public enum SearchType
    {
        Local
    }
}

namespace SolriRex.Enums
{
    /// <summary>
    /// Why the main window is busy, which decides the progress feedback it shows.
    /// </summary>
    public enum BusyState
    {
        None,
        Scanning,
        Saving,
    }
}

namespace Norrania.Entities
{
    /// <summary>
    /// The side whose content wins a synchronization.
    /// </summary>
    public enum SyncMaster
    {
        Local,
        Azure
    }
}

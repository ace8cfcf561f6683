namespace NorraniaClient.Messaging
{
    /// <summary>
    /// What a SyncProjectCollectionChangedMessage does to the user's projects.
    /// </summary>
    public enum CollectionChangedAction
    {
        Add,
        Delete,
        Update
    }
}

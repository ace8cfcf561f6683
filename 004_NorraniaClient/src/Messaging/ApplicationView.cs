namespace NorraniaClient.Messaging
{
    /// <summary>
    /// The views that a NavigateToMessage can show.
    /// </summary>
    public enum ApplicationView
    {
        AzureProjectsView,
        AccountEditorView,
        BrowserView,
        SettingsView
    }
}

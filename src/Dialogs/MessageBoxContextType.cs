namespace MouseCrossingUI.Dialogs
{
    /// <summary>
    /// What MyMessageBox says; each name is also the key of its text in the language dictionary.
    /// </summary>
    public enum MessageBoxContextType
    {
        DIALOG_CONTENT_FILE_OPEN_FAILED,
        DIALOG_CONTENT_NOSERVICE,
        DIALOG_CONTENT_SOFTWARE_CONFLICT,
        DIALOG_CONTENT_OFFLINE,
        DIALOG_CONTENT_CROSS_NOT_USE,
        DIALOG_CONTENT_NEED_UPGRADE
    }
}

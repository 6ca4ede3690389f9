namespace MouseCrossingUI.Dialogs
{
    /// <summary>
    /// The button MyMessageBox offers: none, OK, or retry for the missing service.
    /// </summary>
    public enum MessageBoxButton
    {
        None,
        OK,
        NoService
    }
}

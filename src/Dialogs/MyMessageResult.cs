namespace MouseCrossingUI.Dialogs
{
    public class MyMessageResult
    {
        /// <summary>
        /// True when the user confirmed with the dialog's button, false when it was closed.
        /// </summary>
        public bool IsYes { get; set; }
    }
}

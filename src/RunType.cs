namespace MouseCrossingUI
{
    /// <summary>
    /// How the UI was started (first command-line argument).
    /// </summary>
    public enum RunType
    {
        MainView
    }
}

namespace MouseCrossingUI
{
    /// <summary>
    /// The state passed with the run type (second command-line argument).
    /// </summary>
    public enum StateType
    {
        None
    }
}

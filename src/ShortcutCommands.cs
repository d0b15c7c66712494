namespace ElneTo
{
    /// <summary>
    /// Zoom and four-direction scroll actions; Nothing is 0, the default value of an unset field.
    /// </summary>
    public enum ShortcutCommands
    {
        Nothing,
        ZoomIn,
        ZoomOut,
        ScrollDown,
        ScrollUp,
        ScrollRight,
        ScrollLeft
    }
}

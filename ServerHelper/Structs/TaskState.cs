namespace ServerHelper.Structs
{
    /// <summary>
    /// State of a transfer engine task; the engine's task JSON carries it as this number.
    /// </summary>
    public enum TaskState
    {
        StateNone = 0,
        StateWaiting = 1,
        StateRunning = 2,
        StateFinished = 3,
        StateError = 4,
        StateStopped = 5
    }
}

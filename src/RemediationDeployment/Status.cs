namespace RemediationDeployment
{
    /// <summary>
    /// Outcome of an update session or of one update; stored as its integer.
    /// </summary>
    public enum Status
    {
        Done,
        DoneWithErrors,
        Canceled,
        Postponed,
        Failed
    }

    /// <summary>
    /// How an update session was started; stored as its integer.
    /// </summary>
    public enum SessionType
    {
        Manual,
        Scheduled,
        Auto
    }
}

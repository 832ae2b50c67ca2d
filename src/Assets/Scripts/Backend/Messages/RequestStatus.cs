namespace TaltaTix.Backend
{
    /// <summary>
    /// Life of a request: waiting in its queue (Inactive, which the services call Idle or NotSent), sent, answered.
    /// </summary>
    public enum RequestStatus
    {
        Inactive,
        Idle = Inactive,
        NotSent = Inactive,
        Pending,
        Finished
    }
}

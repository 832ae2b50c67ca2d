namespace TaltaTix.Backend
{
    /// <summary>
    /// Transport a request goes out on: the server's TCP connection or an HTTP call.
    /// </summary>
    public enum Channel
    {
        TCP,
        HTTP
    }
}

namespace TaltaTix.Backend
{
    /// <summary>
    /// Helpers around <see cref="BackendService"/> (aliased as WebExt by the tournament overview).
    /// </summary>
    public static class BackendServiceExtension
    {
    }
}

// Stand-in for the UnityEngine.Assertions and UnityEngine.Profiling namespaces: src imports them and calls nothing
// in them, so each holds only its class.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

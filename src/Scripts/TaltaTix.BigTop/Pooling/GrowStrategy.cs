/*
 * Names the pool growth strategies, incremental, doubling or none, with fixed values 0 to 2.
 */
namespace TaltaTix.Pooling
{
    public enum GrowStrategy
    {
        Incremental = 0,
        Double = 1,
        None = 2
    }
}

/*
 * Defines tutorial progress states; Finished is explicitly zero, so it is the default value.
 */
namespace TaltaTix.Hope.Tutorial
{
    public enum State
    {
        Finished = 0,
        Started,
        NotStarted
    }
}

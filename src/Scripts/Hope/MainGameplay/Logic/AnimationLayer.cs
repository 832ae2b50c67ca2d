/*
 * Names two animation layers; Secondary is zero and so it is the default value.
 */
namespace TaltaTix.Hope.MainGameplay
{
    public enum AnimationLayer
    {
        Secondary,
        Primary
    }
}

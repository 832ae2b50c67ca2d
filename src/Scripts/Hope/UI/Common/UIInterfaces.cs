/*
 * Lets an implementer report through IsCloseAllowed whether closing is currently permitted.
 */
namespace TaltaTix.Hope.UI.Common
{
    public interface IClosingValidatable
    {
        bool IsCloseAllowed();
    }
}

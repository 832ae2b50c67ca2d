/*
 * Declares a one-method interface whose PostStep call takes no arguments and returns nothing.
 */
namespace TrueSync {
    
    public interface IBodyConstraint {
        void PostStep();
    }
}

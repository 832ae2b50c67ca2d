/*
 * Defines integer store item type codes: 0 for items and 1 for currency.
 */
namespace TaltaTix.Store
{
    public static class ItemTypes
    {
        public const int Item = 0;
        public const int Currency = 1;
    }
}

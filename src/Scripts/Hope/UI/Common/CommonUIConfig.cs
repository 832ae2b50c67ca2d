/*
 * Holds a currency format with thousands separators and no decimals: 12345 formats as 12,345 and 0
 * as 0.
 */
namespace TaltaTix.Hope.UI.Common
{
    internal static class CommonUIConfig
    {
        public const string CurrencyFormat = "#,##0";
    }
}

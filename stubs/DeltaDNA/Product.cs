// Stand-in for the DeltaDNA analytics SDK's Product: converts a price to the currency's minor units (ISO 4217).
using System;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
    public class Product
    {
        private static readonly string[] noMinorUnit =
        {
            "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "UYI", "VND", "VUV", "XAF", "XOF", "XPF"
        };

        private static readonly string[] threeMinorUnits = { "BHD", "IQD", "JOD", "KWD", "LYD", "OMR", "TND" };

        public static int ConvertCurrency(string code, decimal value)
        {
            if (string.IsNullOrEmpty(code) || code.Length != 3 || !code.All(c => c >= 'A' && c <= 'Z'))
            {
                Debug.LogWarning("[DeltaDNA] not a currency code: '" + code + "'");
                return 0;
            }
            var exponent = noMinorUnit.Contains(code) ? 0 : threeMinorUnits.Contains(code) ? 3 : 2;
            return decimal.ToInt32(Math.Round(value * (decimal)Math.Pow(10, exponent)));
        }
    }
}

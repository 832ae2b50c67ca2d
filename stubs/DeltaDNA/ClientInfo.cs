// Stand-in for the DeltaDNA analytics SDK's ClientInfo: the device's country from the process culture.
using System;
using System.Globalization;

namespace DeltaDNA
{
    public static class ClientInfo
    {
        public static string CountryCode
        {
            get
            {
                var culture = CultureInfo.CurrentCulture.Name;
                if (string.IsNullOrEmpty(culture) || !culture.Contains('-'))
                {
                    return null;
                }
                try
                {
                    return new RegionInfo(culture).TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }
    }
}

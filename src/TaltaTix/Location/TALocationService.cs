/*
 * Fetches the device's geographic data once and shares it with every caller. GetLocation either
 * answers from the cached GeoData or queues the callback and, when no request is outstanding,
 * sends a GetGeo request through the backend service. GetLocationDone stores the server result, or
 * a model built from the system language on failure, sets the time zone offset and then runs the
 * queued callbacks. The requesting flag and the callbacks list let concurrent callers wait on one
 * request.
 */
using TaltaTix.Backend;
using TaltaTix.Log;
using TaltaTix.Utilities;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace TaltaTix.Location
{
    public class TALocationService : Singleton<TALocationService>
    {
        public delegate void LocationCallback(GeoModel geoData, string errorMessage);

        /// <summary>
        /// Maps the device language to a two-letter country code, used only by the fallback.
        /// Several languages share a country (Basque, Catalan and Spanish all give ES), and the
        /// Unknown entry doubles as the default for languages not listed.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, string> CountryCodes = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.Afrikaans, "ZA" },
            { SystemLanguage.Arabic, "SA" },
            { SystemLanguage.Basque, "ES" },
            { SystemLanguage.Belarusian, "BY" },
            { SystemLanguage.Bulgarian, "BG" },
            { SystemLanguage.Catalan, "ES" },
            { SystemLanguage.Chinese, "CN" },
            { SystemLanguage.Czech, "CZ" },
            { SystemLanguage.Danish, "DK" },
            { SystemLanguage.Dutch, "NL" },
            { SystemLanguage.English, "US" },
            { SystemLanguage.Estonian, "EE" },
            { SystemLanguage.Faroese, "FO" },
            { SystemLanguage.Finnish, "FI" },
            { SystemLanguage.French, "FR" },
            { SystemLanguage.German, "DE" },
            { SystemLanguage.Greek, "GR" },
            { SystemLanguage.Hebrew, "IL" },
            { SystemLanguage.Hungarian, "HU" },
            { SystemLanguage.Icelandic, "IS" },
            { SystemLanguage.Indonesian, "ID" },
            { SystemLanguage.Italian, "IT" },
            { SystemLanguage.Japanese, "JP" },
            { SystemLanguage.Korean, "KR" },
            { SystemLanguage.Latvian, "LV" },
            { SystemLanguage.Lithuanian, "LT" },
            { SystemLanguage.Norwegian, "NO" },
            { SystemLanguage.Polish, "PL" },
            { SystemLanguage.Portuguese, "PT" },
            { SystemLanguage.Romanian, "RO" },
            { SystemLanguage.Russian, "RU" },
            { SystemLanguage.SerboCroatian, "RS" },
            { SystemLanguage.Slovak, "SK" },
            { SystemLanguage.Slovenian, "SI" },
            { SystemLanguage.Spanish, "ES" },
            { SystemLanguage.Swedish, "SE" },
            { SystemLanguage.Thai, "TH" },
            { SystemLanguage.Turkish, "TR" },
            { SystemLanguage.Ukrainian, "UA" },
            { SystemLanguage.Vietnamese, "VN" },
            { SystemLanguage.Unknown, "US" }
        };

        private const string unknownError = "UnknownError";

        /// <summary>
        /// Callbacks waiting for the current request; the list is emptied after each drain so a
        /// callback runs once per request.
        /// </summary>
        private List<LocationCallback> callbacks = new List<LocationCallback>();
        /// <summary>
        /// True while a GetGeo request is outstanding, so further GetLocation calls only queue
        /// their callbacks.
        /// </summary>
        private bool requesting = false;

        public bool IsGeoDataAvailable
        {
            get { return GeoData != null; }
        }

        public GeoModel GeoData
        {
            get; private set;
        }

        /// <summary>
        /// Zero until a response arrives; afterwards either the server value or the device's own
        /// UTC offset.
        /// </summary>
        public System.TimeSpan LocationTimeZoneOffset
        {
            get; private set;
        }

        public void GetLocation(LocationCallback callback)
        {
            // Once GeoData is set, whether by the server or by the fallback, callers are answered
            // synchronously and no new request is sent.
            if (GeoData != null)
            {
                if (callback != null)
                {
                    callback(GeoData, null);
                }
            }
            else
            {
                // A null callback still starts the request, so a caller can prefetch the location
                // without waiting for it.
                if (callback != null)
                {
                    callbacks.Add(callback);
                }

                if (!requesting)
                {
                    try
                    {
                        MonoSingleton<BackendService>.Instance.SendRequest(new GetGeo(GetLocationDone));
                        requesting = true;
                    }
                    catch (Exception e)
                    {
                        // If sending throws, requesting stays false so the next call retries, and
                        // queued callbacks receive a null GeoData with the exception text.
                        InvokePendingCallbacks(e.Message);
                    }
                }
            }
        }

        private void GetLocationDone(Response response)
        {
            requesting = false;

            string message = response.ExceptionMessage;

            if (!response.IsSuccess)
            {
                // A failure always yields a non-empty message: the exception text, or UnknownError
                // followed by the raw response.
                if (string.IsNullOrEmpty(message))
                {
                    message = unknownError + System.Environment.NewLine + response.Raw;
                }

                GetLocationFallback(message);
            }
            else
            {
                ResponseSuccess succResponse = response as ResponseSuccess;

                Debug.Assert(succResponse != null && succResponse.ModelData is GeoModel);

                GeoData = succResponse.ModelData as GeoModel;

                if (GeoData.TimeZone.HasValue)
                {
                    // The server value is read as milliseconds, so 3600000 gives an offset of one
                    // hour.
                    LocationTimeZoneOffset = System.TimeSpan.FromMilliseconds(GeoData.TimeZone.Value);
                }
                else
                {
                    LocationTimeZoneOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
                }            
            }

            InvokePendingCallbacks(message);
        }

        /// <summary>
        /// Supplies usable data on failure: a model guessed from the system language and the
        /// device's current UTC offset.
        /// </summary>
        private void GetLocationFallback(string error="")
        {
            GeoData = GetLocalGeo();
            LocationTimeZoneOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
        }

        private GeoModel GetLocalGeo()
        {
            var geo = new GeoModel();

            string countryCode;

            // Languages missing from the table take the Unknown entry, so a fallback model always
            // has a country code; no other GeoModel field is set.
            if (CountryCodes.TryGetValue(Application.systemLanguage, out countryCode))
            {
                geo.CountryCode = countryCode;
            }
            else
            {
                geo.CountryCode = CountryCodes[SystemLanguage.Unknown];
            }
            return geo;
        }

        private void InvokePendingCallbacks(string errorMessage)
        {
            foreach (var callback in callbacks)
            {
                callback(GeoData, errorMessage);
            }
            callbacks.Clear();
        }
    }
}

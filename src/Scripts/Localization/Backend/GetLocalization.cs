/*
 * Game-server request over TCP for one language's localization table, sent under the action name
 * "get_localization" and answered with a GetLocalizationResult.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Localization
{
    public class GetLocalization : GameRequest
    {
        public struct Params
        {
            public string LanguageCode;
            public int CachedVersion;
        }

        public GetLocalization(Params param, Action<Response> response) : base(response)
        {
            // An empty code only produces an assert log; the request is still built.
            Debug.Assert(!string.IsNullOrEmpty(param.LanguageCode), "LanguageCode must be set");

            AddParameter("language_code", param.LanguageCode);
            // CachedVersion is 0 when the struct field is left unset, and it is sent as text
            // alongside the language code.
            AddParameter("cached_version", param.CachedVersion.ToString());
        }

        public override string ActionName
        {
            get { return "get_localization"; }
        }

        public override ConnectionType ConnectionType
        {
            get { return ConnectionType.GameServer; }
        }

        public override Type ModelDataType
        {
            get { return typeof(GetLocalizationResult); }
        }

        public override Channel Channel
        {
            get { return Channel.TCP; }
        }
    }
}

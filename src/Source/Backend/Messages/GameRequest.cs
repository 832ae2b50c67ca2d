/*
 * JSON game requests made of an action name and a sorted parameter map. Subclasses add parameters
 * through the typed AddParameter overloads; Serialize turns every non-string value into a JSON
 * string, adds the client version, API version, compression flag and a hash over the parameters
 * built with the connection password, then writes only the action and params properties. Responses
 * are matched to requests by action name, and Reset removes the hash so a reused request starts
 * without it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TaltaTix.Utilities;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Backend
{
    /// <summary>
    /// Opt-in serialization keeps only members marked with JsonProperty, so the JSON holds just
    /// "action" and "params".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class GameRequest : Request
    {
        [JsonProperty("action")]
        public abstract string ActionName { get; }
        public sealed override MessageType Type { get { return MessageType.GameRequest; } }
        public virtual ConnectionType ConnectionType{ get { return ConnectionType.GameServer; } }
        /// <summary>
        /// TCP is the default; subclasses may override this to send over HTTP through the REST
        /// service.
        /// </summary>
        public override Channel Channel { get { return Channel.TCP; } }
        [JsonProperty("params")]
        public SortedDictionary<string, object> ApiParameters { get; private set; }
        public bool IsCompressed { get; private set; }
        public abstract Type ModelDataType { get; }

        protected GameRequest(Action<Response> responseCallback) : base(responseCallback)
        {
            this.ApiParameters = new SortedDictionary<string, object>();
        }

        internal override bool ValidateResponse(Response response)
        {
            Debug.AssertFormat(this.ActionName == response.ActionName, "Action name of response [{0}] doesn't match request action [{1}]!", response.ActionName, this.ActionName);
            // A response is accepted only when its action name equals this request's action name.
            return this.ActionName == response.ActionName;
        }

        protected void AddParameter(string key, string value)
        {
            this.AddParameterObject(key, value);
        }

        protected void AddParameter(string key, IEnumerable value)
        {
            this.AddParameterObject(key, value);
        }

        protected void AddParameter(string key, RequestParameter value)
        {
            this.AddParameterObject(key, value);
        }

        public override void Reset()
        {
            base.Reset();
            // Serialize writes passwd into the parameters, so removing it here keeps the hash from
            // an earlier send out of the next one.
            ApiParameters.Remove("passwd");
        }

        public override string Serialize(Connection connection)
        {
            // Converting values comes first, so the hash and the JSON both see string values only.
            this.SerializeParameters();

            this.ApiParameters["client_version"] = MonoSingleton<BackendService>.Instance.ClientVersion;
            this.ApiParameters["apiVersion"] = connection.APIVersion;
            this.ApiParameters["zip"] = connection.Compression ? "1" : "0";
            // The hash is computed last, after the other added parameters are in place.
            this.ApiParameters["passwd"] = Encryption.GenerateRequestHash(this.ApiParameters, connection.Password);

            // Records whether this send used compression, taken from the connection it was
            // serialized for.
            this.IsCompressed = connection.Compression;
            return JsonConvert.SerializeObject(this);
        }

        private void SerializeParameters()
        {
            // The parameters are copied to a list first because the loop writes back into the
            // dictionary it reads.
            List<KeyValuePair<string, object>> parameters = this.ApiParameters.ToList();
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                if (!(parameter.Value is string))
                {
                    // For example a list of 1 and 2 becomes the string "[1,2]"; values that are
                    // already strings stay as they are, so a second Serialize does not encode them
                    // twice.
                    this.ApiParameters[parameter.Key] = JsonConvert.SerializeObject(parameter.Value);
                }
            }
        }

        private void AddParameterObject(string key, object value)
        {
            ValidateRequestParameter(key, value);
            // SortedDictionary.Add throws ArgumentException for a key that is already present.
            this.ApiParameters.Add(key, value);
        }

        private bool ValidateRequestParameter(string key, object value)
        {
            // The type check runs only as a debug assertion, and the method returns true whatever
            // the value is.
            Debug.Assert(value is string || value is IEnumerable || value is RequestParameter, "Invalid request parameter!");
            return true;
        }
    }
}

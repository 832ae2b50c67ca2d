using Newtonsoft.Json.Linq;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
    public class ForceUpdateResponse : ResponseError
    {
        public string StoreURL { get; private set; }

        public ForceUpdateResponse(Response response)
        {
            StatusCode = 1004;
            Raw = response.Raw;
			string ios = "store_ios";
			string android = "store_android";

			string suffix = ios;
#if UNITY_ANDROID
			suffix = android;
#endif // UNITY_ANDROID

			JObject json = JObject.Parse(response.Raw);
			JToken storeOption = json.SelectToken(string.Format("update.{0}", suffix));
			if(storeOption == null)
				storeOption = json.SelectToken(string.Format("error.update.{0}", suffix));

			if (storeOption != null)
                StoreURL = storeOption.ToString();
            
            Debug.Assert(!string.IsNullOrEmpty(StoreURL), "Missing store URL in force update response");
        }
    }
}

/*
 * Downloads a JSON config from a URL template and deserializes it into TConfig, keeping the result
 * in Config. FetchRemoteConfig clears Config, fills in the URL placeholders, and hands the
 * download to FileDownloadService; OnRemoteConfigDownloaded then parses the text and reports to
 * the caller's handler. The generic Singleton base gives one instance for each TConfig type.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
    public class BaseRemoteConfigService<TConfig> : Singleton<BaseRemoteConfigService<TConfig>> where TConfig : class
    {
        public delegate void ResultHandler(bool isSuccess, TConfig config, DownloadRequestResponse response);

        public TConfig Config { get; private set; }


        public void FetchRemoteConfig(string configURL, ResultHandler callback)
        {
            // Clearing first means the callback gets null whenever this fetch does not produce a
            // new config.
            Config = null;

            string url = TransformURL(configURL);

            Singleton<FileDownloadService>.Instance.Download(url,
                (bool success, DownloadRequestResponse response) => OnRemoteConfigDownloaded(success, response, callback),
                null, Encoding.UTF8);
        }

        private void OnRemoteConfigDownloaded(bool success, DownloadRequestResponse response, ResultHandler callback)
        {
            bool isSuccess = false;

            if (success)
            {
                SafeInvoke.Invoke(() =>
                {
                    // isSuccess becomes true only once DeserializeObject has returned inside the
                    // SafeInvoke.Invoke delegate.
                    Config = JsonConvert.DeserializeObject<TConfig>(response.Raw);
                    isSuccess = true;
                });
            }
            else
            {
                BackendLogger.LogError(ConnectionType.REST, "Cannot get remote config");
            }

            callback?.Invoke(isSuccess, Config, response);
        }

        private string TransformURL(string configURL)
        {
            // For example, a template of ".../{environment}/{game_version}/config.json" with app
            // version 1.2.0 becomes ".../live/1.2.0/config.json".
            return configURL
                .Replace("{environment}", "live")
                .Replace("{game_version}", Application.version);
        }
    }
}

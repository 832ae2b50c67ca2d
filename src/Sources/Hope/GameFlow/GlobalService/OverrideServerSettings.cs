/*
 * Keeps debug overrides for the game server and Photon server addresses in PlayerPrefs as a JSON
 * dictionary, and applies them in Initialize. The setters only store values; the values are
 * applied on the next Initialize. A server is overridden only when both its address and its port
 * are stored, and the Photon protocol only together with them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Build;
using TaltaTix.IO;
using TaltaTix.Utilities;
using UnityEngine;

public class OverrideServerSettings : Singleton<OverrideServerSettings>
{
    private const string gameServerPortKey = "gameServerPortKey";
    private const string gameServerAddressKey = "gameServerAddressKey";
    private const string photonServerPortKey = "photonServerPortKey";
    private const string photonServerAddressKey = "photonServerAddressKey";
    private const string photonServerProtocolKey = "photonServerProtocolKey";
    private const string playerPrefKey = "overrideServerSettigns";
    private const CloudRegionCode defaultRegion = CloudRegionCode.asia;

    /// <summary>
    /// Values are typed as object so one dictionary holds strings, ints and a bool; after a JSON
    /// round trip the numbers come back as long, which is why every read goes through Convert.
    /// </summary>
    private Dictionary<string, object> overrideSettings = new Dictionary<string, object>();
    
    public void Initialize()
    {
        Deserialize();
        if (overrideSettings.ContainsKey(gameServerAddressKey) && overrideSettings.ContainsKey(gameServerPortKey))
        {
            var connection = MonoSingleton<BackendService>.Instance.GetConnection(ConnectionType.GameServer);
            connection.Host = Convert.ToString(overrideSettings[gameServerAddressKey]);
            connection.Port = Convert.ToInt32(overrideSettings[gameServerPortKey]);
        }
        if (overrideSettings.ContainsKey(photonServerAddressKey) && overrideSettings.ContainsKey(photonServerPortKey))
        {
            // The current AppID is passed back unchanged, so only the host and port change.
            PhotonNetwork.PhotonServerSettings.UseMyServer(Convert.ToString(overrideSettings[photonServerAddressKey]), Convert.ToInt32(overrideSettings[photonServerPortKey]), PhotonNetwork.PhotonServerSettings.AppID);
            if (overrideSettings.ContainsKey(photonServerProtocolKey))
            {
                var isTcp = Convert.ToBoolean(overrideSettings[photonServerProtocolKey]);
                // A stored true selects TCP and false selects UDP; without the key the protocol is
                // left as configured.
                PhotonNetwork.PhotonServerSettings.Protocol = isTcp ? ExitGames.Client.Photon.ConnectionProtocol.Tcp : ExitGames.Client.Photon.ConnectionProtocol.Udp;
            }
        }
    }

    public void SetGameServerAddress(string address, int port)
    {
        overrideSettings[gameServerAddressKey] = address;
        overrideSettings[gameServerPortKey] = port;
        Serialize();
    }

    public void SetPhotonServerAddress(string address, int port, bool tcp)
    {
        overrideSettings[photonServerAddressKey] = address;
        overrideSettings[photonServerPortKey] = port;
        overrideSettings[photonServerProtocolKey] = tcp;
        Serialize();
    }

    /// <summary>
    /// Saving the empty dictionary removes every override from the next Initialize on; connections
    /// that were already changed stay as they are.
    /// </summary>
    public void Reset()
    {
        overrideSettings.Clear();
        Serialize();
    }

    private void Serialize()
    {
        var encodedObject = JsonConvert.SerializeObject(overrideSettings);
        PlayerPrefs.SetString(playerPrefKey, encodedObject);
    }

    private void Deserialize()
    {
        var decodedObject = PlayerPrefs.GetString(playerPrefKey, string.Empty);
        // An empty or missing pref keeps the empty dictionary created with the field.
        if (!string.IsNullOrEmpty(decodedObject))
            overrideSettings = JsonConvert.DeserializeObject<Dictionary<string, object>>(decodedObject);
    }
}

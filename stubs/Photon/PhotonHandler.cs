// Stand-in for Photon PUN 1.x's hidden PhotonHandler: a kept-alive object whose Update hands what the relay
// connection received to PhotonNetwork on the main thread, as PUN dispatches incoming commands each frame.
using UnityEngine;

internal class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.DispatchIncoming();
    }

    private void OnApplicationQuit()
    {
        PhotonNetwork.Disconnect();
    }
}

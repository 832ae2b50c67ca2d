/*
 * Asset, created from an editor asset menu, that holds one serialized URL and exposes it
 * read-only.
 */
using UnityEngine;

namespace TaltaTix.Backend
{
	[CreateAssetMenu(menuName = "TaltaTix/Generics/RemoteConfigSettings")]
	public class RemoteConfigSettings : ScriptableObject
	{
		[SerializeField]
		private string remoteConfigURL;

		public string RemoteConfigURL { get { return remoteConfigURL; } }
	}
}

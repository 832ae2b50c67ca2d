/*
 * Server response holding the current game data version string.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.UserAuthentication
{
	public class DataVersionModel : ResponseData
	{
		[JsonProperty("version")] public string Version { get; private set; }
	}
}

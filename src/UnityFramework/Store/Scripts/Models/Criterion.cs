/*
 * One criterion read from JSON: a type string selecting how it is checked, and a free-form
 * parameter dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TaltaTix.Store.Model
{
	public class Criterion
	{
		#region properties
		[JsonProperty("criteria_type")]
		public string CriterionType { get; private set; }

		[JsonProperty("criteria_params")]
		public Dictionary<string, object> Params { get; private set; }
		#endregion //properties
	}
}

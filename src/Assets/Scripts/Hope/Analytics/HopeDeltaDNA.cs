/*
 * Adapts the DeltaDNA backend to the shared analytics interface by forwarding every event to
 * BaseAnalytic. Before forwarding a "newPlayer" event, it adds the client's country code when one
 * is known.
 */
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.Analytics
{
	public class HopeDeltaDNA : CustomAnalyticsBase
	{
		public HopeDeltaDNA() : base()
		{
		}

		public override AnalyticsType GetAnalyticsType()
		{
			return AnalyticsType.DeltaDNA;
		}

		public override void LogEvent (string eventName, Dictionary<string, object> eventData)
		{
			switch(eventName)
			{
				case "newPlayer":
					LogNewPlayer(eventName, eventData);
					break;
				default:
					BaseAnalytic.LogEvent(eventName, eventData);
					break;
			}
		}

		void LogNewPlayer(string eventName, Dictionary<string, object> eventData)
		{
			if(eventData == null)
			{
				// A null dictionary is replaced so the country entry can still be attached.
				eventData = new Dictionary<string, object>();
			}

			if(DeltaDNA.ClientInfo.CountryCode != null)
			{
				// Dictionary.Add throws if the caller already supplied a userCountry entry.
				eventData.Add(HopeAnalyticsParams.UserCountry, DeltaDNA.ClientInfo.CountryCode);
			}

			BaseAnalytic.LogEvent(eventName, eventData);
		}
	}
}

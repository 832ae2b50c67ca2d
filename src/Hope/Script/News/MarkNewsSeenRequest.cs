/*
 * Calls the mark_news_seen backend action for a player and a news type.
 */
namespace TaltaTix.Hope.News {
	using System;
	using Backend;

	public class MarkNewsSeenRequest : GameRequest {
		public MarkNewsSeenRequest(Params param, Action<Response> responseCallback)
				: base(responseCallback) {
			this.AddParameter("player_id", param.PlayerId);
			this.AddParameter("news_type", param.NewsType);
		}

		/// <summary>
		/// Returns null as the response data type, unlike the other requests, which name a
		/// ResponseData class.
		/// </summary>
		public override Type ModelDataType => null;

		public override string ActionName => "mark_news_seen";

		public struct Params {
			public string PlayerId;
			public string NewsType;
		}
	}
}

/*
 * Describes one quest row read from JSON, plus a string enum of quest activation kinds. Newtonsoft
 * fills each property through its JsonProperty name despite the private setters, so code outside
 * the class cannot change a quest after loading. HighlightRewardIsCard is the only logic: it
 * checks the highlight reward type without regard to case.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
	public class QuestActivationType : TAStringEnum<QuestActivationType>
	{
		/// <summary>
		/// The constructor is protected, so only this class or its subclasses can add activation
		/// kinds.
		/// </summary>
		protected QuestActivationType(string value) : base(value)
		{
		}

		public static QuestActivationType Initial = new QuestActivationType("INITIAL");
		public static QuestActivationType Skip = new QuestActivationType("SKIP");
		public static QuestActivationType Wait = new QuestActivationType("WAIT");
	}
	
	public class GameDataQuest
	{

		/// <summary>
		/// The lowercase form that HighlightRewardType is matched against.
		/// </summary>
		private const string cardType = "card";

		/// <summary>
		/// Parameterless constructor used when Newtonsoft creates a quest before setting its
		/// properties.
		/// </summary>
		public GameDataQuest()
		{
		}

		[JsonProperty("difficulty")]
		public string Difficulty { get; private set; }

		[JsonProperty("quest_id")]
		public string ID { get; private set; }

		[JsonProperty("localization_name")]
		public string LocalizationName { get; private set; }

		[JsonProperty("quest_level")]
		public QuestLevel QuestLevel { get; private set; }

		[JsonProperty("pvp_rank")]
		public int PVPRank { get; private set; }

		[JsonProperty("loot_box_id")]
		public string LootBoxID { get; private set; }

		[JsonProperty("xp_reward")]
		public int XPReward { get; private set; }

		[JsonProperty("quest_objective")]
		public string QuestObjective { get; private set; }

		[JsonProperty("quest_objective_value")]
		public string QuestObjectiveValue { get; private set; }

		[JsonProperty("quest_objective_amount")]
		public string QuestObjectiveAmount { get; private set; }

		[JsonProperty("quest_type_amount")]
		public int QuestTypeAmount { get; private set; }

		[JsonProperty("quest_image")]
		public string QuestImage { get; private set; }

		[JsonProperty("localization_desc")]
		public string LocalizationDesc { get; private set; }

		[JsonProperty("type")]
		public QuestType QuestType { get; private set; }

		[JsonProperty("quest_order")]
		public int QuestOrder { get; private set; }

		[JsonProperty("highlight_reward_type")]
		public string HighlightRewardType { get; private set; }

		[JsonProperty("highlight_reward_id")]
		public string HighlightRewardID { get; private set; }

		[JsonProperty("quest_icon")]
		public QuestIcon QuestIcon { get; private set; }

		[JsonProperty("finding_time")]
		public string FindingTime { get; private set; }

		[JsonProperty("quest_location")]
		public QuestLocation QuestLocation { get; private set; }

		/// <summary>
		/// Lowercases the stored type first, so CARD and Card both count. A null
		/// HighlightRewardType throws before any comparison.
		/// </summary>
		public bool HighlightRewardIsCard()
		{
			return HighlightRewardType.ToLower() == cardType;
		}
	}
}

/*
 * Renders a clan chat say message with its sender's name, localized role, text and time, then
 * sizes the item to fit the text.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.Clans;

namespace TaltaTix.Hope.UI.Clans
{
	public class InfoMessageItem : ChatMessageItem
	{
		[SerializeField]
		private Text playerName;
		[SerializeField]
		private Text role;
		[SerializeField]
		private Text message;
		[SerializeField]
		private Text timestamp;
		[SerializeField]
		private float messageMaxWidth;
		[SerializeField]
		private float messageMinWidth;
		[SerializeField]
		private float messageRightPadding;
		[SerializeField]
		private float messageBottomPadding;

		public override void SetMessageData(ChatEvent msgData)
		{
			Debug.Assert(msgData.EventType == ChatEvent.Type.Say, "Invalid message data " + msgData.EventType + "!");
			SayEvent _msgData = (SayEvent)msgData;
			// The sender is looked up in the clan by ID; if no member matches, the name and role
			// stay "Undefined".
			ClanMember sayOwner = clan.GetMemberByID(_msgData.OwnerID);

			string ownerName = "Undefined";
			string ownerRole = "Undefined";

			if (sayOwner != null)
			{
				ownerName = sayOwner.Data.PlayerName;
				ownerRole = ClanLocalizationLookupHelper.GetRoleLocalization(sayOwner.Data.Role);
			}

			this.playerName.text = ownerName;
			this.role.text = ownerRole;
			this.message.text = _msgData.UserMessage;
			this.timestamp.text = FormatTimestamp(_msgData.Timestamp);

			Resize();
		}

		private void Resize()
		{
			RectTransform itemRectTransform = gameObject.GetComponent<RectTransform>();
			RectTransform messageRectTransform = message.GetComponent<RectTransform>();
			float dx = messageRectTransform.anchoredPosition.x;
			float dy = messageRectTransform.anchoredPosition.y;

			// Clamps the text's preferred width. With min 100, max 400 and a preferred width of
			// 500, the message is 400 wide; with dx 20 and right padding 16, the item is 436 wide.
			float messageWidth = Mathf.Max(Mathf.Min(messageMaxWidth, message.preferredWidth), messageMinWidth);
			messageRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, messageWidth);
			itemRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, messageWidth + dx + messageRightPadding);
			// The message width is set first, so preferredHeight is measured for text wrapped at
			// that width. Subtracting dy makes a negative offset add height: a preferred height of
			// 60, dy of -30 and padding of 10 give 100.
			itemRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, message.preferredHeight - dy + messageBottomPadding);
		}
	}
}

/*
 * A pooled row that holds one child panel at a time. Each Create method destroys the row's current
 * children, instantiates the chosen prefab under the row and returns it typed. It then resizes
 * both the row and its parent to that panel's height, so the row takes the height of whatever
 * panel it holds.
 */
using UnityEngine;

using TaltaTix.Pooling;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItem : PoolObject
	{
		[SerializeField]
		private PlayerProfileCurveItemClanAndRating prefabClanAndRating;

		[SerializeField]
		private PlayerProfileCurveItemPlayerData prefabPlayerData;

		[SerializeField]
		private PlayerProfileCurveItemCardsTitle prefabCardsTitle;

		[SerializeField]
		private PlayerProfileCurveItemCards prefabCards;

		[SerializeField]
		private PlayerProfileCurveItemStatsTitle prefabStatsTitle;

		[SerializeField]
		private PlayerProfileCurveItemStatsLine prefabStatsLine;

		public PlayerProfileCurveItemClanAndRating CreateClanAndRating()
		{
			return CreateObject(prefabClanAndRating);
		}

		public PlayerProfileCurveItemPlayerData CreatePlayerData()
		{
			return CreateObject(prefabPlayerData);
		}

		public PlayerProfileCurveItemCardsTitle CreateCardsTitle()
		{
			return CreateObject(prefabCardsTitle);
		}

		public PlayerProfileCurveItemCards CreateCards()
		{
			return CreateObject(prefabCards);
		}

		public PlayerProfileCurveItemStatsTitle CreateStatsTitle()
		{
			return CreateObject(prefabStatsTitle);
		}

		public PlayerProfileCurveItemStatsLine CreateStatsLine()
		{
			return CreateObject(prefabStatsLine);
		}

		private T CreateObject<T>(T prefab) where T: MonoBehaviour
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				// Destroy takes effect at the end of the frame, so childCount does not shrink
				// during this loop and every old child is visited.
				Destroy(transform.GetChild(i).gameObject);
			}

			T instance = Instantiate<T>(prefab, transform);
			// The row is sized right after instantiation, from the height of the new panel's own
			// RectTransform.
			ResizeRow(instance.gameObject);

			return instance;
		}

		private void ResizeRow(GameObject item)
		{
			var targetHeight = item.GetComponent<RectTransform>().rect.height;
			RectTransform selfRect = GetComponent<RectTransform>();
			RectTransform parentRect = selfRect.parent.GetComponent<RectTransform>();

			selfRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetHeight);
			// The parent is resized too, so the container holding this row matches the new panel's
			// height.
			parentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetHeight);
		}
	}
}

/*
 * Lists a clan's pending join requests as pooled rows. SetupLayout fetches the clan's active
 * requests and gives the render controller one fixed-height row per request.
 * CreateClanMemberRequestElement rents a row for the request at an index and keeps it in
 * requestElements, and RemoveClanMemberRequestElement returns a row by its index in that list.
 * When a row reports its request accepted or declined, the controller is cleared and the rows are
 * set up again from the clan's current requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Pooling;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Clans;
using TaltaTix.Backend;

namespace TaltaTix.Hope.UI.Clans
{
	public class ClanMemberRequestDialog : ClanBaseDialog
	{
		/// <summary>
		/// Pool key shared by every instance of this dialog; Awake creates the pool from the prefab
		/// only if none exists under this name.
		/// </summary>
		private const string poolName = "ClanMemberRequestElement";

		[SerializeField]
		private float clanMemberRequestElementHeight;

		[SerializeField, NotNull]
		private Text titleText;

		[SerializeField, NotNull]
		private RectTransform container;

		[SerializeField, NotNull]
		private HopeButton closeButton;

		[SerializeField, NotNull]
		private ClanMemberRequestElement clanMemberRequestElementPrefab;

		[SerializeField, NotNull]
		private ClanMemberRequestElementRenderController requestElementRendererController;

		[SerializeField]
		private PoolOptions poolOptions;

		/// <summary>
		/// Rows in the order they were rented; indices here follow rent order and may differ from
		/// indices into activeJoinRequestEvents.
		/// </summary>
		private List<PoolObject> requestElements = new List<PoolObject>();
		private Clan clan;
		private Action closeCallback;
		private List<JoinRequestEvent> activeJoinRequestEvents = new List<JoinRequestEvent>();

		public void Init(Clan clan, Action closeCallback = null)
		{
			Debug.Assert(clan != null, "Clan cannot be null");

			this.clan = clan;
			this.closeCallback = closeCallback;

			SetTitleText(LocalizationKeyExtension.Get("clans/clan-member-request-dialog/title", null, true));
			SetupLayout();
		}

		public RectTransform CreateClanMemberRequestElement(int index)
		{
			JoinRequestEvent joinRequest = activeJoinRequestEvents[index];
			ClanMemberRequestElement requestElement = MonoSingleton<PoolManager>.Instance.RentObject(poolName, container).GetComponent<ClanMemberRequestElement>();
			requestElement.name = joinRequest.Member.PlayerName;
			requestElement.Init(clan, joinRequest);

			// Each rent adds this handler to the row's event; the row raises it only after the
			// server has accepted the accept or decline call.
			requestElement.RequestValidated += OnRequestValidated;
			requestElements.Add(requestElement);

			return requestElement.GetComponent<RectTransform>();
		}

		// Need update rendererController after this
		public void RemoveClanMemberRequestElement(int index)
		{
			PoolObject requestElement = requestElements[index];
			Debug.Assert(requestElement != null, "Request element cannot be null");

			MonoSingleton<PoolManager>.Instance.ReturnObject(requestElement);
			requestElements.Remove(requestElement);
		}

		private void OnRequestValidated(ClanMemberRequestElement requestElement)
		{
			// The row is hidden at once. The rebuild below re-reads the clan's requests after the
			// row has already marked its request accepted or declined.
			requestElement.gameObject.SetActive(false);
			requestElementRendererController.Clear();
			SetupLayout();
		}

		private void SetTitleText(string text)
		{
			titleText.text = text;
		}

		private void SetupLayout()
		{
			// Setup clan member information container
			activeJoinRequestEvents = clan.GetActiveJoinClanRequests();
			foreach (JoinRequestEvent each in activeJoinRequestEvents)
			{
				// Every row gets the same height: three active requests give three rows of
				// clanMemberRequestElementHeight each.
				requestElementRendererController.AddRowInfo(clanMemberRequestElementHeight, null);
			}

			requestElementRendererController.InitContentSizeAndPosition();
		}

		private void Awake()
		{
			MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(poolName, clanMemberRequestElementPrefab, poolOptions);

			// Listeners
			closeButton.ButtonClicked += Close;
		}

		protected override void OnClosed()
		{
			// The base close logic runs before the optional callback passed to Init.
			base.OnClosed();
			closeCallback?.Invoke();
		}
	}
}

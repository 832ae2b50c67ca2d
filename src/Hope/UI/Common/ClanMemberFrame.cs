/*
 * Shows a clan member's name, a level badge and an optional description, and re-raises its
 * button's click with itself as the sender.
 */
using System;
using TaltaTix.Hope.Clans;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class ClanMemberFrame : MonoBehaviour
    {
        [SerializeField]
        private HopeButton button;
        [SerializeField]
        private Text levelAmountText;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private GameObject levelPanel;
        [SerializeField]
        private GameObject descriptionPanel;

        public event Action<ClanMemberFrame> ButtonClicked;
        public ClanMemberData ClanMemberData { get; private set; }

        /// <summary>
        /// Both panels stay hidden until Setup or SetDescription turns them on.
        /// </summary>
        private void Awake()
        {
            descriptionPanel.SetActive(false);
            levelPanel.SetActive(false);

            button.ButtonClicked += OnClicked;
        }

        /// <summary>
        /// Keeps the member data so ButtonClicked handlers can read it from the frame.
        /// </summary>
        public void Setup(ClanMemberData clanMemberData)
        {
            ClanMemberData = clanMemberData;
            Setup(clanMemberData.PlayerName, clanMemberData.PlayerLevel);
        }

        public void Setup(string name, int level)
        {
            nameText.text = name;
            levelAmountText.text = level.ToString();
            // A level of 0 or below hides the badge.
            levelPanel.SetActive(level > 0);
        }

        public void SetDescription(string description)
        {
            descriptionText.text = description;
            // Only null hides the panel; an empty string shows it with no text.
            descriptionPanel.SetActive(description != null);
        }

        private void OnClicked()
        {
            ButtonClicked?.Invoke(this);
        }
    }
}

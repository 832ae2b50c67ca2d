/*
 * Shows one speaker's pages. Setup stores the pages, shows the first one and fills in the
 * speaker's portrait, name and title. Each tap on the next button moves one page forward, and a
 * tap on the last page raises Close for the owning dialog to act on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Common
{
    public class StorytellingDialogPanel : MonoBehaviour
    {
        public Action Close;
        
        [SerializeField] private Text description;
        [SerializeField] private HopeButton nextButton;
        [SerializeField] private Text npcInfoName;
        [SerializeField] private Text npcInfoType;
        [SerializeField] private Image npcImage;
        
        private string[] pages;
        private int pageCurrent;

        private void Awake()
        {
            nextButton.ButtonClicked += OnNextButtonClick;
        }

        public void Setup(NPC npc, string[] story)
        {
            pages = story;
            SetPage(0);
            npcImage.sprite = npc.GetSprite();
            npcInfoName.text = npc.GetName();
            npcInfoType.text = npc.GetTitle();
        }

        private void OnNextButtonClick()
        {
            // With 2 pages, the tap on page 1 (1 >= 2 - 1) raises Close instead of advancing.
            if (pageCurrent >= pages.Length - 1)
            {
                Close?.Invoke();
            }
            else
            {
                SetPage(pageCurrent + 1);
            }
        }

        private void SetPage(int page)
        {
            pageCurrent = page;
            // use regular expression to remove white space so that script displays the lines correctly
            description.text = Regex.Replace(pages[pageCurrent], @"\t|\n|\r", string.Empty);
        }
    }
}

/*
 * Handles the reroll control on a quest entry: it swaps the sprite between usable and unusable,
 * hides the container, and runs the reroll flow when tapped. SetQuestElement must be called before
 * any tap, since the click handler reads the element's quest and slot. A tap either explains that
 * no reroll is possible and logs the rejection, or asks for confirmation. After confirmation it
 * shows the element's reroll state during the request, then rebuilds or refreshes the element.
 */
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class QuestRerollButton : HopeButton
    {
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Image buttonImage;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private RectTransform rerollButtonContainer;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Sprite activeRerollButtonSprite;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Sprite inactiveRerollButtonSprite;

        private QuestElement questElement;

        public void SetQuestElement(QuestElement questElement)
        {
            this.questElement = questElement;
        }

        public void DisplayCannotRereollButtonSprite(bool display)
        {
            // Passing true shows the inactive sprite; false shows the active one.
            var activeSprite = display ? inactiveRerollButtonSprite : activeRerollButtonSprite;
            buttonImage.sprite = activeSprite;
        }

        public void HideRerollButton(bool hide)
        {
            // hide set to true deactivates the whole container, not only the button image.
            rerollButtonContainer.gameObject.SetActive(!hide);
        }

        protected override void OnClicked()
        {
            var title = LocalizationKeyExtension.Get("quest/quest-reroll-dialog/confirmation-title");

            // Checked before any dialog opens, so the impossible-message path never contacts the
            // quest manager.
            if(CurrentPlayer.Data.User.CanRerollQuest() == false)
            {
                HopeDialogHelper.ShowMessage(title, LocalizationKeyExtension.Get("quest/quest-reroll-dialog/confirmation-impossible-message"));
                MonoSingleton<HopeAnalytics>.Instance.Quest.LogQuestRerollRejected(questElement.Quest);
            }
            else
            {
                HopeDialogHelper.ShowConfirmation(title
                    , LocalizationKeyExtension.Get("quest/quest-reroll-dialog/confirmation-possible-message"), (result) =>
                    {
                        if(result)
                        {
                            // Shown for the duration of the request and cleared at the end of the
                            // callback, whatever the outcome.
                            questElement.DisplayQuestReroll(true);
                            MonoSingleton<QuestManager>.Instance.RerollQuest(questElement.Quest.QuestDbID
                                , (rerollResult, playerQuest) =>
                                {
                                    if(rerollResult)
                                    {
                                        // If further rerolls remain, the same slot is rebuilt in
                                        // place with the returned quest; otherwise the element
                                        // raises its refresh instead.
                                        if(CurrentPlayer.Profile.CanRerollQuest())
                                        {
                                            questElement.Init(questElement.QuestDialog, questElement.SlotID, playerQuest, true);
                                        }
                                        else
                                        {
                                            questElement.RaiseRefreshUI();
                                        }
                                    }
                                    else
                                    {
                                        // A failed reroll leaves the element's quest as it was and
                                        // only shows the error.
                                        HopeDialogHelper.ShowMessage(LocalizationKeyExtension.Get("quest/quest-reroll-button/error-title")
                                            , LocalizationKeyExtension.Get("quest/quest-reroll-button/error-description"));
                                    }
                                    questElement.DisplayQuestReroll(false);
                                });
                        }
                    });
            }
        }
    }
}

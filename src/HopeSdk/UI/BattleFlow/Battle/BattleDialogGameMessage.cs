/*
 * Shows a battle message by activating this object and the one child that matches the type while
 * deactivating the other four. Hide deactivates only the root, so the children keep their state
 * until the next Show.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
   public class BattleDialogGameMessage : MonoBehaviour
   {
      [SerializeField] private GameObject round1;
      [SerializeField] private GameObject round2;
      [SerializeField] private GameObject round3;
      [SerializeField] private GameObject overTime;
      [SerializeField] private GameObject tutorialStart;

      public enum MessageType
      {
         Round1,
         Round2,
         Round3,
         OverTime,
         TutorialStart
      }

      public void Show(MessageType messageType)
      {
         this.gameObject.SetActive(true);

         this.round1.SetActive(messageType == MessageType.Round1);
         this.round2.SetActive(messageType == MessageType.Round2);
         this.round3.SetActive(messageType == MessageType.Round3);
         this.overTime.SetActive(messageType == MessageType.OverTime);
         this.tutorialStart.SetActive(messageType == MessageType.TutorialStart);
      }

      public void Hide()
      {
         this.gameObject.SetActive(false);
      }
   }
}

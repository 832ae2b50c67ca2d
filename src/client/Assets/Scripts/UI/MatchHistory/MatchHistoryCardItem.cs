/*
 * Fills one card slot in match history with the card's sprite and its level as text.
 */
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MatchHistory
{
    public class MatchHistoryCardItem : MonoBehaviour
    {
        [SerializeField] private Image cardImage;
        [SerializeField] private Text  cardLevel;
        
        public void Init(PlayerCard playerCard)
        {
            // The sprite is taken with GetItemSprite(false), and the level is written as a plain
            // integer.
            cardImage.sprite  = playerCard.GetItemSprite(false);
            cardLevel.text    = playerCard.Level.ToString();
        }
    }
}

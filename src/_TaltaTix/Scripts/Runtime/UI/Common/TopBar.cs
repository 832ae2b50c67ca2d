/*
 * Gives screens a single place to configure the top bar: the title text, the back and home
 * buttons, and the two currency buttons, which are shown or hidden together. It also exposes the
 * back and home buttons so callers can work with them directly.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class TopBar : MonoBehaviour
    {
        [SerializeField, NotNull] private BackButton backButton;
        [SerializeField, NotNull] private HomeButton homeButton;
        [SerializeField, NotNull] private SoftCurrencyButton softCurrencyButton;
        [SerializeField, NotNull] private HardCurrencyButton hardCurrencyButton;
        [SerializeField, NotNull] private Text titleText;

        public void SetTitle(string title)
        {
            // Setting a title also activates the text object, so a title hidden in the prefab
            // appears on the first call. Nothing here hides it again.
            titleText.gameObject.SetActive(true);
            titleText.text = title;
        }

        public void SetShowBackButton(bool isShow)
        {
            backButton.gameObject.SetActive(isShow);
        }
        
        public void SetShowHomeButton(bool isShow)
        {
            homeButton.gameObject.SetActive(isShow);
        }

        public void SetShowCurrency(bool isShow)
        {
            // The soft and hard currency buttons are always toggled as a pair.
            softCurrencyButton.gameObject.SetActive(isShow);
            hardCurrencyButton.gameObject.SetActive(isShow);
        }

        public BackButton GetBackButton()
        {
            return backButton;
        }

        public HomeButton GetHomeButton()
        {
            return homeButton;
        }
    }
}

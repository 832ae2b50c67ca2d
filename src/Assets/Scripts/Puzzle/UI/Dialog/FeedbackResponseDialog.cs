/*
 * A dialog that asks the player to go ahead or decline, with its header, description and both
 * button labels filled from localization keys in Awake. Awake also wires the two buttons. The "no
 * thanks" button dismisses the dialog through the base class Close.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackResponseDialog : BaseDialog
{
    [SerializeField]
    [NotNull]
    private HopeButton noThanksButton;

    [SerializeField]
    [NotNull]
    private Text noThanksButtonText;

    [SerializeField]
    [NotNull]
    private HopeButton goButton;

    [SerializeField]
    [NotNull]
    private Text goButtonText;

    [SerializeField]
    [NotNull]
    private Text headerText;

    [SerializeField]
    [NotNull]
    private Text descriptionText;

    public override DialogLayer GetDialogLayer
    {
        get
        {
            return DialogLayer.Normal;
        }
    }

    /// <summary>
    /// Labels are read once here. Nothing in this class listens for a language change, so an open
    /// instance keeps the text of the language that was active when it loaded.
    /// </summary>
    private void Awake()
    {
        noThanksButton.ButtonClicked += OnNoThanksButtonClicked;
        goButton.ButtonClicked += OnGoButtonClicked;

        SetHeaderText(LocalizationKey.SettingFeedbackResponseDialogTitle.Get());
        SetDescriptionText(LocalizationKey.SettingFeedbackResponseDialogDescription.Get());
        SetButtonText();
    }

    private void SetHeaderText(string text)
    {
        headerText.text = text;
    }

    private void SetDescriptionText(string text)
    {
        descriptionText.text = text;
    }

    private void OnNoThanksButtonClicked()
    {
        Close();
    }

    private void OnGoButtonClicked()
    {
    }

    /// <summary>
    /// Only the label Text components are set here. The HopeButton fields are used for click events
    /// alone.
    /// </summary>
    private void SetButtonText()
    {
        goButtonText.text = LocalizationKey.CommonButtonsGo.Get();
        noThanksButtonText.text = LocalizationKey.CommonButtonNoThanks.Get();
    }
}

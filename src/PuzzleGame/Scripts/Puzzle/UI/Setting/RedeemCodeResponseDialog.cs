/*
 * Shows the result of a redeem attempt in one of two panels. Init stores the response, hides both
 * panels and wires all three buttons. It then shows the success panel for Success and the failure
 * panel for any other value. The failure text separates InvalidCode from a generic failure. The
 * failure OK button closes the dialog, and every handler asserts that it matches the stored
 * response.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

public class RedeemCodeResponseDialog : BaseDialog
{
    /// <summary>
    /// Any value other than Success is treated as a failure.
    /// </summary>
    public enum RedeemCodeResponse
    {
        Success = 0,
        Failure = 1,
        InvalidCode = 2,
    }

    [Header("RedeemSuccess Objects")]
    [SerializeField]
    [NotNull]
    private GameObject redeemSuccessContainer;

    [SerializeField]
    [NotNull]
    private Text redeemSuccessHeaderText;

    [SerializeField]
    [NotNull]
    private Text redeemSuccessDescriptionText;

    [SerializeField]
    [NotNull]
    private HopeButton goToInboxButton;

    [SerializeField]
    [NotNull]
    private HopeButton successOkayButton;

    [Header("RedeemFailure Objects")]
    [SerializeField]
    [NotNull]
    private GameObject redeemFailureContainer;

    [SerializeField]
    [NotNull]
    private Text redeemFailureTitleText;

    [SerializeField]
    [NotNull]
    private Text redeemFailureDescriptionText;

    [SerializeField]
    [NotNull]
    private HopeButton failureOkayButton;

    /// <summary>
    /// Set only in Init. The display methods and button handlers read it for their asserts and text
    /// choices.
    /// </summary>
    private RedeemCodeResponse redeemResponse;

    public override DialogLayer GetDialogLayer
    {
        get
        {
            return DialogLayer.Normal;
        }
    }

    public void Init(RedeemCodeResponse response)
    {
        redeemResponse = response;

        // Both panels are hidden first, so only one is visible afterwards whatever state the
        // prefab started in.
        DisplayRedeemSuccessPanel(display: false);
        DisplayRedeemFailurePanel(display: false);

        goToInboxButton.ButtonClicked += OnGoToButtonClicked;
        successOkayButton.ButtonClicked += OnSuccessOkayButtonClicked;
        failureOkayButton.ButtonClicked += OnFailureOkayButtonClicked;

        // For example, Init(InvalidCode) hides the success panel and shows the failure panel with
        // the invalid-code title and description.
        if (response == RedeemCodeResponse.Success)
        {
            SetRedeemSuccessDisplay();
            return;
        }

        SetRedeemFailureDisplay();
    }

    #region Redeem Success

    private void SetRedeemSuccessDisplay()
    {
        // Debug.Assert only logs, and only in builds with assertions enabled. The panel is shown
        // either way.
        Debug.Assert(redeemResponse == RedeemCodeResponse.Success, "Something is wrong with RedeemResponse, it should be Success");

        DisplayRedeemSuccessPanel(display: true);
        SetRedeemSuccessText();
    }

    private void DisplayRedeemSuccessPanel(bool display)
    {
        redeemSuccessContainer.SetActive(display);
    }

    private void SetRedeemSuccessText()
    {
        redeemSuccessHeaderText.text = LocalizationKey.SettingRedeemCodeResponseDialogSuccessTitle.Get();
        redeemSuccessDescriptionText.text = LocalizationKey.SettingRedeemCodeResponseDialogSucessDescription.Get();
    }

    private void OnGoToButtonClicked()
    {
        Debug.Assert(redeemResponse == RedeemCodeResponse.Success, "This should be called only for success redeemed");
    }

    private void OnSuccessOkayButtonClicked()
    {
       Debug.Assert(redeemResponse == RedeemCodeResponse.Success, "This should be called only for success redeemed");
    }

    #endregion

    #region Redeem Failure

    private void SetRedeemFailureDisplay()
    {
        Debug.Assert(redeemResponse != RedeemCodeResponse.Success, "Something is wrong with RedeemResponse, it should not be Success");

        DisplayRedeemFailurePanel(display: true);
        SetRedeemFailureText();
    }
    
    private void DisplayRedeemFailurePanel(bool display)
    {
        redeemFailureContainer.SetActive(display);
    }

    private void SetRedeemFailureText()
    {
        Debug.Assert(redeemResponse != RedeemCodeResponse.Success, "Something is wrong with RedeemResponse, it should not be Success");

        var titleText = string.Empty;
        var descriptionText = string.Empty;

        // Failure, and any value that is neither Success nor InvalidCode, uses the generic failure
        // text.
        if (redeemResponse == RedeemCodeResponse.InvalidCode)
        {
            titleText = LocalizationKey.SettingRedeemCodeResponseDialogInvalidCodeTitle.Get();
            descriptionText = LocalizationKey.SettingRedeemCodeResponseDialogInvalidCodeDescription.Get();
        }
        else
        {
            titleText = LocalizationKey.SettingRedeemCodeResponseDialogFailureTitle.Get();
            descriptionText = LocalizationKey.SettingRedeemCodeResponseDialogFailureDescription.Get();
        }

        redeemFailureTitleText.text = titleText;
        redeemFailureDescriptionText.text = descriptionText;
    }

    private void OnFailureOkayButtonClicked()
    {
        // Close is called only from the failure panel's OK button.
        Debug.Assert(redeemResponse != RedeemCodeResponse.Success, "This should not be called in redeem success");

        Close();
    }

    #endregion
}

/// <summary>
/// The localization keys under the names the settings, clan and feedback screens use; the texts are those of <see cref="LocalizationKeys"/>.
/// </summary>
public static class LocalizationKey
{
    /// <summary>
    /// Each alias is a C# const, so its value is copied from the matching LocalizationKeys constant
    /// at compile time. Assemblies built against an older value keep that value until they are
    /// rebuilt.
    /// </summary>
    public const string CommonButtonNoThanks = LocalizationKeys.CommonButtonNoThanks;
    /// <summary>
    /// The Buttons-plural names here point at the singular Button keys, so the two naming styles
    /// reach the same text.
    /// </summary>
    public const string CommonButtonsCancel = LocalizationKeys.CommonButtonCancel;
    public const string CommonButtonsGo = LocalizationKeys.CommonButtonGo;
    public const string CommonButtonsSelect = LocalizationKeys.CommonButtonSelect;
    public const string CommonMiscError = LocalizationKeys.CommonMiscError;
    /// <summary>
    /// This is the same key as CommonMiscError under a second, upper-case name, so both always give
    /// the same text.
    /// </summary>
    public const string COMMON_MISC_ERROR = LocalizationKeys.CommonMiscError;
    public const string CommonSocialFacebookLinkButton = LocalizationKeys.CommonSocialFacebookLinkButton;
    public const string CommonSocialFacebookUnlinkButton = LocalizationKeys.CommonSocialFacebookUnlinkButton;
    public const string CommonTopBarTitleSetting = LocalizationKeys.CommonTopBarTitleSetting;

    public const string SettingsDialogButtonFacebookLogin = LocalizationKeys.SettingsDialogButtonFacebookLogin;
    public const string SettingsDialogButtonFacebookLogout = LocalizationKeys.SettingsDialogButtonFacebookLogout;
    /// <summary>
    /// From here the aliases add a Setting prefix that the LocalizationKeys names lack (Help,
    /// LanguageChange, RateUs, FeedbackResponse, RedeemCode). The prefix exists only in these alias
    /// names.
    /// </summary>
    public const string SettingHelpDialogTitle = LocalizationKeys.HelpDialogTitle;
    public const string SettingLanguageChangeDialogTitle = LocalizationKeys.LanguageChangeDialogTitle;
    public const string SettingRateUsDialogTitle = LocalizationKeys.RateUsDialogTitle;
    public const string SettingRateUsDialogDescription = LocalizationKeys.RateUsDialogDescription;
    public const string SettingFeedbackResponseDialogTitle = LocalizationKeys.FeedbackResponseDialogTitle;
    public const string SettingFeedbackResponseDialogDescription = LocalizationKeys.FeedbackResponseDialogDescription;
    public const string SettingRedeemCodeDialogTitle = LocalizationKeys.RedeemCodeDialogTitle;
    public const string SettingRedeemCodeResponseDialogSuccessTitle = LocalizationKeys.RedeemCodeResponseDialogSuccessTitle;
    public const string SettingRedeemCodeResponseDialogSucessDescription = LocalizationKeys.RedeemCodeResponseDialogSuccessDescription;
    /// <summary>
    /// The right-hand side must match a LocalizationKeys member exactly as it is spelled there,
    /// letter case included. This line and the invalid-code description take those names as they
    /// stand.
    /// </summary>
    public const string SettingRedeemCodeResponseDialogFailureTitle = LocalizationKeys.RedeemCoderesponseDialogFailureTitle;
    public const string SettingRedeemCodeResponseDialogFailureDescription = LocalizationKeys.RedeemCodeResponseDialogFailureDescription;
    public const string SettingRedeemCodeResponseDialogInvalidCodeTitle = LocalizationKeys.RedeemCodeResponseDialogInvalidCodeTitle;
    public const string SettingRedeemCodeResponseDialogInvalidCodeDescription = LocalizationKeys.RedeemCodeResponseDialogInvalidcodeDescription;
    /// <summary>
    /// The alias has Dialog in its name while the LocalizationKeys member does not, but both name
    /// one key.
    /// </summary>
    public const string SocialNotConnectedDialogMessageFailedToConnect = LocalizationKeys.SocialNotConnectedMessageFailedToConnect;

    /// <summary>
    /// The clan aliases use upper-case names. The cooldown and leave-first aliases point at
    /// ClansCommonJoinErrorMessage keys, not at ClansCommonError ones.
    /// </summary>
    public const string CLANS_COMMON_ERROR_FAILED_TO_JOIN_CLAN = LocalizationKeys.ClansCommonErrorFailedToJoinClan;
    public const string CLANS_COMMON_ERROR_JOIN_CLAN_COOLDOWN = LocalizationKeys.ClansCommonJoinErrorMessageCooldown;
    public const string CLANS_COMMON_ERROR_JOIN_CLAN_LEAVE_FIRST = LocalizationKeys.ClansCommonJoinErrorMessageLeaveFirst;
    /// <summary>
    /// The title and message of the not-enough-level error are separate keys, one for each part of
    /// the dialog.
    /// </summary>
    public const string CLANS_COMMON_ERROR_NOT_ENOUGH_LEVEL_TO_PARTICIPATE_IN_CLAN_ACTIVITY_TITLE = LocalizationKeys.ClansCommonErrorNotEnoughLevelToParticipateInClanActivityTitle;
    public const string CLANS_COMMON_ERROR_NOT_ENOUGH_LEVEL_TO_PARTICIPATE_IN_CLAN_ACTIVITY_MESSAGE = LocalizationKeys.ClansCommonErrorNotEnoughLevelToParticipateInClanActivityMessage;
    /// <summary>
    /// The creation dialog has one generic error key and a separate one for a duplicate clan name.
    /// </summary>
    public const string CLANS_CREATION_DIALOG_ERROR_MESSAGE = LocalizationKeys.ClansCreationDialogErrorMessage;
    public const string CLANS_CREATION_DIALOG_ERROR_MESSAGE_DUPLICATE_NAME = LocalizationKeys.ClansCreationDialogErrorMessageDuplicateName;
}

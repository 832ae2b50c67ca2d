/*
 * Defines a fixed catalogue of sound identifiers. Each entry is a SoundIDs instance that pairs
 * three things: a string value handed to the TAStringEnum<SoundIDs> base, an asset path, and a
 * SoundIDsType saying what kind of asset that path names. The catalogue is a set of public static
 * readonly fields built through a private constructor, so the declared fields are the whole set
 * and each keeps the path and type it was built with. Every path joins one of five folder
 * constants to a file or asset name. The nested Serializable class wraps an identifier in a
 * SerializableStringEnum<SoundIDs> and converts implicitly in both directions, so fields and
 * arguments can take either form.
 */
using System;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Sound
{
    /// <summary>
    /// Instances behave as enum members: callers pick one of the static fields and read its Path
    /// and Type. Nothing here loads or plays audio. The string value given to the base class is
    /// separate from the field name and differs from it for some entries, so a rename of a field
    /// does not change the value.
    /// </summary>
    public class SoundIDs : TAStringEnum<SoundIDs>
    {
        /// <summary>
        /// Each folder constant ends in a slash because entries join it to a name with plain string
        /// concatenation. Without the slash, "AssetBundles/Sounds/UI" + "notify_ref" would give
        /// "AssetBundles/Sounds/UInotify_ref" instead of a file inside the UI folder.
        /// </summary>
        private const string defaultUIPath = "AssetBundles/Sounds/UI/";
        /// <summary>
        /// Gameplay entries add their own subfolders after this prefix, such as "Condition/",
        /// "GetHit/", "Music/", "Ambience/", "IntroAndOutro/" and "RandomSounds/". Each is written
        /// out inside the entry's name string rather than held in a constant.
        /// </summary>
        private const string defaultGameplayPath = "AssetBundles/Sounds/Gameplay/";
        /// <summary>
        /// The emote, execution and voice constants spell out the full gameplay prefix as literals
        /// instead of building on defaultGameplayPath. Editing defaultGameplayPath alone therefore
        /// leaves these three folders where they are; all four constants have to change together to
        /// move the gameplay tree.
        /// </summary>
        private const string defaultEmotesPath = "AssetBundles/Sounds/Gameplay/Emotes/";
        private const string defaultExecutionPath = "AssetBundles/Sounds/Gameplay/Execution/";
        private const string defaultVoicePath = "AssetBundles/Sounds/Gameplay/Voice/";


        /// <summary>
        /// Path is set only by the private constructor and is the chosen folder constant plus the
        /// name written at the declaration. For MainTheme, "AssetBundles/Sounds/UI/" +
        /// "BGM_Main_Theme_ref" gives "AssetBundles/Sounds/UI/BGM_Main_Theme_ref". No entry here
        /// includes a file extension.
        /// </summary>
        public string Path { get; private set; }
        /// <summary>
        /// Type tells a consumer how to treat the asset at Path. In every entry here, a SimpleSound
        /// path ends in "_ref". A ConditionalSound path names a condition asset, under "Condition/"
        /// or the voice folder. The two RandomSound paths name "RandomSoundConfig" assets under
        /// "RandomSounds/".
        /// </summary>
        public SoundIDsType Type { get; private set; }

        /// <summary>
        /// Static readonly fields are assigned in declaration order when the type is initialized.
        /// Each entry reads only const strings and enum values, so entries can be reordered freely.
        /// A new entry that read another static field declared below it would see null there.
        /// </summary>
        public static readonly SoundIDs MainTheme = new SoundIDs("MainTheme", defaultUIPath + "BGM_Main_Theme_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs MatchmakingButton = new SoundIDs("MatchmakingButton", defaultUIPath + "UI_battle_button_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Interface clicks and switches. Every UI entry from MainTheme down to LevelUp uses
        /// defaultUIPath and SimpleSound; a new UI clip follows the same pattern with its own
        /// "_ref" asset name.
        /// </summary>
        public static readonly SoundIDs GeneralClick = new SoundIDs("GeneralClick", defaultUIPath + "UI_Click_General_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SwitchPreset = new SoundIDs("SwitchPreset", defaultUIPath + "UI_weapon_switch_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs TabSwitch = new SoundIDs("TabSwitch", defaultUIPath + "UI_changing_tab_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ReplacingCard = new SoundIDs("ReplacingCard", defaultUIPath + "UI_Battle_Card_Replacing_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Currency sounds come as two spend/gain pairs: SpendHardCurrency with GainHardCurrency,
        /// and SpendSoftCurrency with GainSoftCurrency. Each entry names its own asset, so changing
        /// one side of a pair leaves the other untouched.
        /// </summary>
        public static readonly SoundIDs ScrollingLootBox = new SoundIDs("ScrollingLootBox", defaultUIPath + "UI_scroll_lootbox_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs CancelButton = new SoundIDs("CancelButton", defaultUIPath + "UI_Click_Cancel_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs BuyCard = new SoundIDs("BuyCard", defaultUIPath + "UI_Buy_Card_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SpendHardCurrency = new SoundIDs("SpendHardCurrency", defaultUIPath + "UI_Spend_Gems_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SpendSoftCurrency = new SoundIDs("SpendSoftCurrency", defaultUIPath + "UI_Spend_Coins_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GainHardCurrency = new SoundIDs("GainHardCurrency", defaultUIPath + "UI_gain_gems_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GainSoftCurrency = new SoundIDs("GainSoftCurrency", defaultUIPath + "UI_gain_coins_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// TimeDeviceRotating resolves to "AssetBundles/Sounds/UI/UI_Waiting_Screen_ref". Here, as
        /// in several other entries, the asset name does not repeat the field name, so the two must
        /// be looked up separately rather than derived from each other.
        /// </summary>
        public static readonly SoundIDs Notify = new SoundIDs("Notify", defaultUIPath + "notify_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs TimeDeviceRotating = new SoundIDs("TimeDeviceRotating", defaultUIPath + "UI_Waiting_Screen_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EquipEquipment = new SoundIDs("EquipEquipment", defaultUIPath + "UI_weapon_equip_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs LockEquipment = new SoundIDs("LockEquipment", defaultUIPath + "UI_lock_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ConvertToGold = new SoundIDs("ConvertToGole", defaultUIPath + "UI_convert_to_gold_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// EnhanceSelect and EnhanceCompleted point at separate assets. BarFilling and
        /// TextMaxDuplicate follow, each with its own file name under the UI folder.
        /// </summary>
        public static readonly SoundIDs EnhanceSelect = new SoundIDs("EnhanceSelect", defaultUIPath + "UI_enhance_select_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EnhanceCompleted = new SoundIDs("EnhanceCompleted", defaultUIPath + "UI_enhance_complete_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs BarFilling = new SoundIDs("BarFilling", defaultUIPath + "UI_bar_filling_exp_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs TextMaxDuplicate = new SoundIDs("TextMaxDuplicate", defaultUIPath + "UI_Card_Max_Duplicate_Text_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// ChatButton resolves to "AssetBundles/Sounds/UI/UI_Clan_Message_Sent_ref". Its field name
        /// and asset name describe the same sound in different words.
        /// </summary>
        public static readonly SoundIDs ChatButton = new SoundIDs("ChatButton", defaultUIPath + "UI_Clan_Message_Sent_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs MessageIncoming = new SoundIDs("MessageIncoming", defaultUIPath + "UI_message_incoming_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Confirm = new SoundIDs("Confirm", defaultUIPath + "UI_Click_Confirm_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs BannerTransition = new SoundIDs("BannerTransition", defaultUIPath + "UI_banner_transition_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Round and battle interface cues. UIOvertime and OvertimeCountdown are distinct
        /// identifiers with separate assets, and both differ from the gameplay Overtime entry
        /// further down.
        /// </summary>
        public static readonly SoundIDs RoundStart = new SoundIDs("RoundStart", defaultUIPath + "UI_round_start_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs CardLayedout = new SoundIDs("CardLayedout", defaultUIPath + "UI_cards_layedout_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs UIOvertime = new SoundIDs("UIOvertime", defaultUIPath + "UI_overtime_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Flawless = new SoundIDs("Flawless", defaultUIPath + "UI_Battle_Flawless_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs OvertimeCountdown = new SoundIDs("OvertimeCountdown", defaultUIPath + "UI_countdown_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ResultScreen = new SoundIDs("ResultScreen", defaultUIPath + "UI_result_screen_ref", SoundIDsType.SimpleSound);
        
        /// <summary>
        /// SlideBarOpen/SlideBarClose, PageBackward/PageForward and PopupOpen/PopupClose each name
        /// two separate assets. Nothing links the members of a pair, so a replacement for one does
        /// not carry over to the other.
        /// </summary>
        public static readonly SoundIDs SlideBarOpen = new SoundIDs("SlideBarOpen", defaultUIPath + "UI_slidebar_open_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SlideBarClose = new SoundIDs("SlideBarClose", defaultUIPath + "UI_slidebar_close_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// CardTransition is filed under defaultUIPath although its asset name starts with
        /// "SFX_Battle". The folder comes only from the constant used, so its Path is
        /// "AssetBundles/Sounds/UI/SFX_Battle_CardTransition_ref".
        /// </summary>
        public static readonly SoundIDs CardTransition = new SoundIDs("CardTransition", defaultUIPath + "SFX_Battle_CardTransition_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs CounterUp = new SoundIDs("CounterUp", defaultUIPath + "UI_counter_up_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs CounterDown = new SoundIDs("CounterDown", defaultUIPath + "UI_counter_down_ref", SoundIDsType.SimpleSound);


        /// <summary>
        /// The four unpack tiers share the scheme "UI_LootBox_Unpack_" + tier + "_ref". Nothing
        /// derives an entry from a tier value, so a new tier needs its own field.
        /// </summary>
        public static readonly SoundIDs LootBoxUnpackNormal = new SoundIDs("LootBoxUnpackNormal", defaultUIPath + "UI_LootBox_Unpack_Normal_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs LootBoxUnpackGood = new SoundIDs("LootBoxUnpackGood", defaultUIPath + "UI_LootBox_Unpack_Good_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs LootBoxUnpackAmazing = new SoundIDs("LootBoxUnpackAmazing", defaultUIPath + "UI_LootBox_Unpack_Amazing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs LootBoxUnpackMajestic = new SoundIDs("LootBoxUnpackMajestic", defaultUIPath + "UI_LootBox_Unpack_Majestic_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs LootBoxRecieved = new SoundIDs("LootBoxRecieved", defaultUIPath + "UI_LootBox_Recieved_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs LootBoxItemRecieved = new SoundIDs("LootBoxItemRecieved", defaultUIPath + "UI_LootBox_Items_Recieved_ref", SoundIDsType.SimpleSound);

        public static readonly SoundIDs PageBackward = new SoundIDs("PageBackward", defaultUIPath + "UI_Page_Backward_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs PageForward = new SoundIDs("PageForward", defaultUIPath + "UI_Page_Forward_ref", SoundIDsType.SimpleSound);

        public static readonly SoundIDs PopupOpen = new SoundIDs("PopupOpen", defaultUIPath + "UI_Popup_Open_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs PopupClose = new SoundIDs("PopupClose", defaultUIPath + "UI_Popup_Close_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Rank up and rank down are separate identifiers with separate assets. Picking between
        /// them is left to the caller; nothing here chooses one by a result.
        /// </summary>
        public static readonly SoundIDs PVPRankUp = new SoundIDs("PVPRankUp", defaultUIPath + "UI_PVP_RankUp_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs PVPRankDown = new SoundIDs("PVPRankDown", defaultUIPath + "UI_PVP_RankDown_ref", SoundIDsType.SimpleSound);

        public static readonly SoundIDs QuestAndAchievementComplete = new SoundIDs("QuestAndAchievementComplete", defaultUIPath + "UI_QuestAndAchievement_Completed_ref", SoundIDsType.SimpleSound);

        public static readonly SoundIDs Home = new SoundIDs("Home", defaultUIPath + "UI_Home_Click_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// StaminaMax and FailUseCard use the "UI_Battle_" asset prefix but are still UI-folder
        /// SimpleSound entries.
        /// </summary>
        public static readonly SoundIDs StaminaMax = new SoundIDs("StaminaMax", defaultUIPath + "UI_Battle_Stamina_Max_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs FailUseCard = new SoundIDs("FailUseCard", defaultUIPath + "UI_Battle_FailCard_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Achievement and quest completion each have a dropdown entry here in addition to the
        /// combined QuestAndAchievementComplete entry above. These are three distinct assets.
        /// </summary>
        public static readonly SoundIDs AchievementCompletedDropDown = new SoundIDs("AchievementCompletedDropDown", defaultUIPath + "UI_AchievementCompleted_Dropdown_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs QuestCompletedDropDown = new SoundIDs("QuestCompletedDropDown", defaultUIPath + "UI_QuestCompleted_Dropdown_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Clan notifications are split into positive and negative variants, each with its own
        /// asset.
        /// </summary>
        public static readonly SoundIDs ClanPositiveNotification = new SoundIDs("ClanPositiveNotification", defaultUIPath + "UI_Clan_Positive_Notification_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ClanNegativeNotification = new SoundIDs("ClanNegativeNotification", defaultUIPath + "UI_Clan_Negative_Notification_ref", SoundIDsType.SimpleSound);

        public static readonly SoundIDs LevelUp = new SoundIDs("LevelUp", defaultUIPath + "UI_LevelUp_ref", SoundIDsType.SimpleSound);


        /// <summary>
        /// This Ambience entry is conditional. Its Path,
        /// "AssetBundles/Sounds/Gameplay/Condition/AmbienceSoundCondition", has no "_ref" suffix
        /// and names a condition asset rather than a clip. It is a different identifier from the
        /// "Ambience/" folder entries further down (Generator, FireLight, DragonRoar, DragonWing),
        /// which are SimpleSound.
        /// </summary>
        public static readonly SoundIDs Ambience = new SoundIDs("Ambience", defaultGameplayPath + "Condition/AmbienceSoundCondition", SoundIDsType.ConditionalSound);

        /// <summary>
        /// All ConditionalSound entries from here to ArmorDodgeSwordShield live under "Condition/".
        /// Most asset names end in "SoundCondition", but several end in "Condition" only, such as
        /// GetHitLightArmor, PlayerDieScene and the armor dodge entries. Copy an asset name exactly
        /// rather than building it from the field name.
        /// </summary>
        public static readonly SoundIDs Footstep = new SoundIDs("Footstep", defaultGameplayPath + "Condition/FootstepSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs FootstepMovement = new SoundIDs("FootstepMovement", defaultGameplayPath + "Condition/FootstepMovementSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs ArmorHit = new SoundIDs("ArmorHit", defaultGameplayPath + "Condition/ArmorHitSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs GetHit = new SoundIDs("GetHit", defaultGameplayPath + "Condition/GetHitSoundCondition", SoundIDsType.ConditionalSound);
        /// <summary>
        /// The armor-weight variants (Light, Medium, Heavy, Kick) are separate identifiers from
        /// GetHit above. Choosing one by armor is done by whatever code reads these fields.
        /// </summary>
        public static readonly SoundIDs GetHitLightArmor = new SoundIDs("GetHitLightArmor", defaultGameplayPath + "Condition/GetHitLightArmorCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs GetHitMediumArmor = new SoundIDs("GetHitMediumArmor", defaultGameplayPath + "Condition/GetHitMediumArmorCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs GetHitHeavyArmor = new SoundIDs("GetHitHeavyArmor", defaultGameplayPath + "Condition/GetHitHeavyArmorCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs GetHitKickArmor = new SoundIDs("GetHitKickArmor", defaultGameplayPath + "Condition/GetHitKickArmorCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs Landing = new SoundIDs("Landing", defaultGameplayPath + "Condition/LandingSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs Leaping = new SoundIDs("Leaping", defaultGameplayPath + "Condition/LeapingSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs Roar = new SoundIDs("Roar", defaultGameplayPath + "Condition/RoarSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs HitGround = new SoundIDs("HitGround", defaultGameplayPath + "Condition/HitGroundSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs HitGroundEffect = new SoundIDs("HitGroundEffect", defaultGameplayPath + "Condition/HitGroundEffectSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs SceneMusic = new SoundIDs("SceneMusic", defaultGameplayPath + "Condition/SceneMusicSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs BattleResult = new SoundIDs("BattleResult", defaultGameplayPath + "Condition/BattleResultSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs StabEnd = new SoundIDs("StabEnd", defaultGameplayPath + "Condition/StabEndSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs PlayerDieScene = new SoundIDs("PlayerDieScene", defaultGameplayPath + "Condition/PlayerDieSceneCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs BeforeSwing = new SoundIDs("BeforeSwing", defaultGameplayPath + "Condition/BeforeSwingSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs BackIntoPosition = new SoundIDs("BackIntoPosition", defaultGameplayPath + "Condition/BackIntoPositionSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs StandUp = new SoundIDs("StandUp", defaultGameplayPath + "Condition/StandUpSoundCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs CreateDistance = new SoundIDs("CreateDistance", defaultGameplayPath + "Condition/CreateDistanceSoundCondition", SoundIDsType.ConditionalSound);
        /// <summary>
        /// The armor dodge entries are conditional and separate from the simple DodgeLongswordA,
        /// DodgeLongswordB and DodgeSwordShield clips below. The two sets use unrelated asset
        /// names, e.g. "ArmorLongSwordDodgeACondition" versus "SFX_Battle_Dodge_A_LS_ref".
        /// </summary>
        public static readonly SoundIDs ArmorDodgeLongswordA = new SoundIDs("ArmorDodgeLongswordA", defaultGameplayPath + "Condition/ArmorLongSwordDodgeACondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs ArmorDodgeLongswordB = new SoundIDs("ArmorDodgeLongswordB", defaultGameplayPath + "Condition/ArmorLongSwordDodgeBCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs ArmorDodgeSwordShield = new SoundIDs("ArmorDodgeSwordShield", defaultGameplayPath + "Condition/ArmorSwordShieldDodgeCondition", SoundIDsType.ConditionalSound);

        /// <summary>
        /// SimpleSound gameplay clips. Most sit directly in the gameplay folder; Stunned,
        /// AttackThrust and Kick add "GetHit/", and Overtime adds "Music/", in front of the asset
        /// name.
        /// </summary>
        public static readonly SoundIDs Missed = new SoundIDs("Missed", defaultGameplayPath + "attack_missed_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Parry = new SoundIDs("Parry", defaultGameplayPath + "attack_parry_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SparklingCharge = new SoundIDs("SparklingCharge", defaultGameplayPath + "SFX_Battle_Sparkling_Charge_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs PowerCharge = new SoundIDs("PowerCharge", defaultGameplayPath + "SFX_Battle_Power_Charge_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Curse = new SoundIDs("Curse", defaultGameplayPath + "curse_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Healing = new SoundIDs("Healing", defaultGameplayPath + "healing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs DodgeLongswordA = new SoundIDs("DodgeLongswordA", defaultGameplayPath + "SFX_Battle_Dodge_A_LS_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs DodgeLongswordB = new SoundIDs("DodgeLongswordB", defaultGameplayPath + "SFX_Battle_Dodge_B_LS_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs DodgeSwordShield = new SoundIDs("DodgeSwordShield", defaultGameplayPath + "SFX_Battle_Dodge_SAS_ref", SoundIDsType.SimpleSound);

        public static readonly SoundIDs PositiveSup = new SoundIDs("PositiveSup", defaultGameplayPath + "positive_sup_ref", SoundIDsType.SimpleSound);
        /// <summary>
        /// Overtime resolves to "AssetBundles/Sounds/Gameplay/Music/Overtime_ref". UIOvertime
        /// resolves to "AssetBundles/Sounds/UI/UI_overtime_ref"; the two share only part of a name.
        /// </summary>
        public static readonly SoundIDs Overtime = new SoundIDs("Overtime", defaultGameplayPath + "Music/Overtime_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Stunned = new SoundIDs("Stunned", defaultGameplayPath + "GetHit/stunned_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Sharpen = new SoundIDs("Sharpen", defaultGameplayPath + "sharpen_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SwingShort = new SoundIDs("SwingShort", defaultGameplayPath + "swing_short_ref", SoundIDsType.SimpleSound);
        /// <summary>
        /// The four numbered weapon swings are independent fields. Nothing here picks one at random
        /// or in turn; any such choice is made by the code that reads them.
        /// </summary>
        public static readonly SoundIDs WeaponSwing01 = new SoundIDs("WeaponSwing01", defaultGameplayPath + "weapon_swing01_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs WeaponSwing02 = new SoundIDs("WeaponSwing02", defaultGameplayPath + "weapon_swing02_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs WeaponSwing03 = new SoundIDs("WeaponSwing03", defaultGameplayPath + "weapon_swing03_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs WeaponSwing04 = new SoundIDs("WeaponSwing04", defaultGameplayPath + "weapon_swing04_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SwordOutOfGround = new SoundIDs("SwordOutOfGround", defaultGameplayPath + "sword_outofground_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SwordInGround = new SoundIDs("SwordInGround", defaultGameplayPath + "sword_inground_ref", SoundIDsType.SimpleSound);
        /// <summary>
        /// AttackThrust and Kick sit under "GetHit/" even though their names describe attacks. The
        /// subfolder is part of the name string, so moving the files means editing these strings.
        /// </summary>
        public static readonly SoundIDs AttackThrust = new SoundIDs("AttackThrust", defaultGameplayPath + "GetHit/attack_thrust_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SwordDrawback = new SoundIDs("SwordDrawback", defaultGameplayPath + "sword_drawback_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs SwordHitShield = new SoundIDs("SwordHitShield", defaultGameplayPath + "sword_hit_shield_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ShieldHitGround = new SoundIDs("ShieldHitGround", defaultGameplayPath + "hitground_shield_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Kick = new SoundIDs("Kick", defaultGameplayPath + "GetHit/attack_kick_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ChestKnocking = new SoundIDs("ChestKnocking", defaultGameplayPath + "chest_knocking_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs PlayerDieMetalArmor = new SoundIDs("PlayerDieMetalArmor", defaultGameplayPath + "die_metalarmor_valiant_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Knee = new SoundIDs("Knee", defaultGameplayPath + "SFX_Battle_DownOnKnee_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs AxeSwing = new SoundIDs("AxeSwing", defaultGameplayPath + "SFX_Battle_Attack_Swing_Resonance_ref", SoundIDsType.SimpleSound);
        /// <summary>
        /// The great weapon swings are separate fields sharing the "greatweapon_" prefix and
        /// "_swing" / "_ref" ending, with two numbered generic swings after the named ones.
        /// </summary>
        public static readonly SoundIDs GreatWeaponStrikeSwing = new SoundIDs("GreatWeaponStrikeSwing", defaultGameplayPath + "greatweapon_strike_swing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponInsertStrikeSwing = new SoundIDs("GreatWeaponInsertStrikeSwing", defaultGameplayPath + "greatweapon_insertstrike_swing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponHeavyStrikeSwing = new SoundIDs("GreatWeaponHeavyStrikeSwing", defaultGameplayPath + "greatweapon_heavystrike_swing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponHomerunSwing = new SoundIDs("GreatWeaponHomerunSwing", defaultGameplayPath + "greatweapon_homerun_swing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponUnstopableSwing = new SoundIDs("GreatWeaponUnstopableSwing", defaultGameplayPath + "greatweapon_unstopable_swing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponWhirlwindSwing = new SoundIDs("GreatWeaponWhirlwindSwing", defaultGameplayPath + "greatweapon_whirlwind_swing_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponSwing1 = new SoundIDs("GreatWeaponSwing1", defaultGameplayPath + "greatweapon_swing1_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GreatWeaponSwing2 = new SoundIDs("GreatWeaponSwing2", defaultGameplayPath + "greatweapon_swing2_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs GroundBreak = new SoundIDs("GroundBreak", defaultGameplayPath + "groundbreak_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs WhooshKick = new SoundIDs("WhooshKick", defaultGameplayPath + "SFX_Battle_Attack_Whoosh_Kick_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs WhooshStab = new SoundIDs("WhooseStab", defaultGameplayPath + "SFX_Battle_Attack_Whoosh_Stab_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// The intro and outro cutscene clips share the "IntroAndOutro/" subfolder of the gameplay
        /// path.
        /// </summary>
        public static readonly SoundIDs IntroCutscene = new SoundIDs("IntroCutscene", defaultGameplayPath + "IntroAndOutro/Intro_Cutscene_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs OutroCutscene = new SoundIDs("OutroCutscene", defaultGameplayPath + "IntroAndOutro/Outro_Cutscene_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// RandomSound entries point at a config asset under "RandomSounds/" rather than a single
        /// clip. These two are the only entries of this type.
        /// </summary>
        public static readonly SoundIDs NegativeSup = new SoundIDs("NegativeSup", defaultGameplayPath + "RandomSounds/NegativeSupRandomSoundConfig", SoundIDsType.RandomSound);
        public static readonly SoundIDs BlockSuccess = new SoundIDs("BlockSuccess", defaultGameplayPath + "RandomSounds/BlockSuccessRandomSoundConfig", SoundIDsType.RandomSound);

        /// <summary>
        /// Voice entries join defaultVoicePath to a "VoiceCondition" asset name and are all
        /// ConditionalSound. VoiceAttackShort, for example, resolves to
        /// "AssetBundles/Sounds/Gameplay/Voice/AttackShortVoiceCondition". The four attack entries
        /// are graded Short, Medium, Long and VeryLong.
        /// </summary>
        public static readonly SoundIDs VoiceAttackShort = new SoundIDs("VoiceAttackShort", defaultVoicePath + "AttackShortVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceAttackMedium = new SoundIDs("VoiceAttackMedium", defaultVoicePath + "AttackMediumVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceAttackLong = new SoundIDs("VoiceAttackLong", defaultVoicePath + "AttackLongVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceAttackVeryLong = new SoundIDs("VoiceAttackVeryLong", defaultVoicePath + "AttackVeryLongVoiceCondition", SoundIDsType.ConditionalSound);

        /// <summary>
        /// Healing and enhancing share one voice pair with short and long variants. VoiceGetHit is
        /// a voice condition separate from the GetHit sound condition above.
        /// </summary>
        public static readonly SoundIDs VoiceGetHit = new SoundIDs("VoiceGetHit", defaultVoicePath + "GetHitVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceHealAndEnhanceShort = new SoundIDs("VoiceHealAndEnhanceShort", defaultVoicePath + "HealAndEnhanceShortVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceHealAndEnhanceLong = new SoundIDs("VoiceHealAndEnhanceLong", defaultVoicePath + "HealAndEnhanceLongVoiceCondition", SoundIDsType.ConditionalSound);

        /// <summary>
        /// Taunts are split per weapon family. Axe, SAS and LongSword each get their own condition
        /// asset, so a new family needs a new field and asset.
        /// </summary>
        public static readonly SoundIDs VoiceAxeTaunt = new SoundIDs("VoiceAxeTaunt", defaultVoicePath + "AxeTauntVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceSASTaunt = new SoundIDs("VoiceSASTaunt", defaultVoicePath + "SASTauntVoiceCondition", SoundIDsType.ConditionalSound);
        public static readonly SoundIDs VoiceLongSwordTaunt = new SoundIDs("VoiceLongSwordTaunt", defaultVoicePath + "LongSwordTauntVoiceCondition", SoundIDsType.ConditionalSound);

        /// <summary>
        /// Ambient clips under the gameplay "Ambience/" subfolder. They are SimpleSound, unlike the
        /// conditional Ambience entry above.
        /// </summary>
        public static readonly SoundIDs Generator = new SoundIDs("Generator", defaultGameplayPath + "Ambience/AMB_Cyber_Generator_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs FireLight = new SoundIDs("FireLight", defaultGameplayPath + "Ambience/AMB_Fire_Element_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs DragonRoar = new SoundIDs("DragonRoar", defaultGameplayPath + "Ambience/AMB_Dragon_Roar_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs DragonWing = new SoundIDs("DragonWing", defaultGameplayPath + "Ambience/AMB_Dragon_Wings_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Emote entries use defaultEmotesPath. Apart from EmotesAmbience, the string value given
        /// to the base class is not the field name. Most insert a category word such as Funny,
        /// Cool, Taunt or Dance: EmoteAwkwardBow carries "EmoteFunnyAwkwardBow". Some also reword
        /// it: EmoteKissing carries "EmoteFunnyBlowingAKiss". Anything matched against the value
        /// must use that string.
        /// </summary>
        public static readonly SoundIDs EmotesAmbience = new SoundIDs("EmotesAmbience", defaultEmotesPath + "Emote_Ambience_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteAwkwardBow = new SoundIDs("EmoteFunnyAwkwardBow", defaultEmotesPath + "Emote_Bow_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteUnworthy = new SoundIDs("EmoteCoolUnworthy", defaultEmotesPath + "Emote_Unworthy_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteCutIt = new SoundIDs("EmoteFunnyCutIt", defaultEmotesPath + "Emote_CutIt_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteHadouken = new SoundIDs("EmoteFunnyHadouken", defaultEmotesPath + "Emote_Hadouken_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteGetBackUp = new SoundIDs("EmoteTauntGetBackUp", defaultEmotesPath + "Emote_GetBackUp_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteMuscleFlex = new SoundIDs("EmoteTauntMuscleFlex", defaultEmotesPath + "Emote_MuscleFlex_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteNoNoNo = new SoundIDs("EmoteFunnyNoNoNo", defaultEmotesPath + "Emote_NoNoNo_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmotePowerBurst = new SoundIDs("EmoteCoolPowerBurst", defaultEmotesPath + "Emote_PowerBurst_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteTooEasy = new SoundIDs("EmoteCoolTooEasy", defaultEmotesPath + "Emote_TooEasy_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteSlowClap = new SoundIDs("EmoteFunnySlowClap", defaultEmotesPath + "Emote_SlowClap_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteDustingOff = new SoundIDs("EmoteTauntDustingOff", defaultEmotesPath + "Emote_DustOff_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteKnucklesCracking = new SoundIDs("EmoteCoolKnucklesCracking", defaultEmotesPath + "Emote_KnuclesCracking_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteNeckCracking = new SoundIDs("EmoteCoolNeckCracking", defaultEmotesPath + "Emote_NeckCracking_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteThroatCutting = new SoundIDs("EmoteTauntThroatCutting", defaultEmotesPath + "Emote_ThroatCutting_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteThumb = new SoundIDs("EmoteTauntThumb", defaultEmotesPath + "Emote_ThumbDown_ref", SoundIDsType.SimpleSound);
        /// <summary>
        /// The asset names in this block are independent of both the field name and the value. Keep
        /// each of the three strings exactly as written when editing an entry.
        /// </summary>
        public static readonly SoundIDs EmoteHipDap = new SoundIDs("EmoteDanceHipDap", defaultEmotesPath + "Emote_HitDap_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteStepItUp = new SoundIDs("EmoteDanceStepItUp", defaultEmotesPath + "Emote_StepItUp_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteLotOfLove = new SoundIDs("EmoteFunnyLotOfLove", defaultEmotesPath + "Emote_LotOfLove_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteHiphopWalk = new SoundIDs("EmoteDanceHipHopWalk", defaultEmotesPath + "Emote_HiphopWalk_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteLipbiting = new SoundIDs("EmoteFunnyLipBiting", defaultEmotesPath + "Emote_Lipbiting_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteMoreLikeNo = new SoundIDs("EmoteTauntMoreLikeNo", defaultEmotesPath + "Emote_MoreLike_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteWhatsUpNow = new SoundIDs("EmoteTauntWhatUpNow", defaultEmotesPath + "Emote_WhatsUpNow_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteKissing = new SoundIDs("EmoteFunnyBlowingAKiss", defaultEmotesPath + "Emote_BlowingKiss_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteRobotDance = new SoundIDs("EmoteDanceFunnyRobot", defaultEmotesPath + "Emote_FunnyRobot_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteStreching = new SoundIDs("EmoteTauntStetching", defaultEmotesPath + "Emote_Stretching_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs Emote_ThatsMyJam = new SoundIDs("EmoteDanceThatMyJam", defaultEmotesPath + "Emote_ThatsMyJam_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs EmoteCrossedarms = new SoundIDs("EmoteCoolCrossedArm", defaultEmotesPath + "Emote_CrossedArm_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// Execution entries use short weapon codes in the value ("GW", "LS", "SaS") plus a
        /// trailing "01", while the asset name drops the "01". ExecutionGreatWeaponCommon has value
        /// "Execution_GW_Common01" and Path
        /// "AssetBundles/Sounds/Gameplay/Execution/Execution_GW_Common_ref". Each weapon family has
        /// Common, Uncommon, Rare and Legendary entries.
        /// </summary>
        public static readonly SoundIDs ExecutionGreatWeaponCommon = new SoundIDs("Execution_GW_Common01", defaultExecutionPath + "Execution_GW_Common_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionGreatWeaponUncommon = new SoundIDs("Execution_GW_Uncommon01", defaultExecutionPath + "Execution_GW_Uncommon_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionGreatWeaponRare = new SoundIDs("Execution_GW_Rare01", defaultExecutionPath + "Execution_GW_Rare_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionGreatWeaponLegendary = new SoundIDs("Execution_GW_Legendary01", defaultExecutionPath + "Execution_GW_Legendary_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// The long sword executions follow the same four-tier value and asset scheme as the block
        /// above, with "LS" in both strings.
        /// </summary>
        public static readonly SoundIDs ExecutionLongSwordCommon = new SoundIDs("Execution_LS_Common01", defaultExecutionPath + "Execution_LS_Common_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionLongSwordUncommon = new SoundIDs("Execution_LS_Uncommon01", defaultExecutionPath + "Execution_LS_Uncommon_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionLongSwordRare = new SoundIDs("Execution_LS_Rare01", defaultExecutionPath + "Execution_LS_Rare_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionLongSwordLegendary = new SoundIDs("Execution_LS_Legendary01", defaultExecutionPath + "Execution_LS_Legendary_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// The value spells the code "SaS" while the asset name spells it "SAS". The two are
        /// independent strings, so keep each exactly as written.
        /// </summary>
        public static readonly SoundIDs ExecutionSwordShieldCommon = new SoundIDs("Execution_SaS_Common01", defaultExecutionPath + "Execution_SAS_Common_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionSwordShieldUncommon = new SoundIDs("Execution_SaS_Uncommon01", defaultExecutionPath + "Execution_SAS_Uncommon_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionSwordShieldRare = new SoundIDs("Execution_SaS_Rare01", defaultExecutionPath + "Execution_SAS_Rare_ref", SoundIDsType.SimpleSound);
        public static readonly SoundIDs ExecutionSwordShieldLegendary = new SoundIDs("Execution_SaS_Legendary01", defaultExecutionPath + "Execution_SAS_Legendary_ref", SoundIDsType.SimpleSound);

        /// <summary>
        /// The [Serializable] attribute marks this wrapper for serializers that honour
        /// System.SerializableAttribute. How the identifier is stored and restored is left to
        /// SerializableStringEnum&lt;SoundIDs&gt;.
        /// </summary>
        [Serializable]
        public class Serializable : SerializableStringEnum<SoundIDs>
        {
            /// <summary>
            /// The parameter is the non-generic TAStringEnum rather than SoundIDs, so the
            /// constructor accepts any TAStringEnum. The implicit conversion below always passes a
            /// SoundIDs.
            /// </summary>
            public Serializable(TAStringEnum stringEnum) : base(stringEnum)
            {
            }

            /// <summary>
            /// A public parameterless constructor lets serializers and generic code with a new()
            /// constraint create an instance. It passes null to the base, so the new wrapper holds
            /// no identifier until one is assigned.
            /// </summary>
            public Serializable() : base(null)
            {
            }

            /// <summary>
            /// Lets a wrapper be used wherever a SoundIDs is expected, such as passing a serialized
            /// field straight to code that takes the identifier.
            /// </summary>
            public static implicit operator SoundIDs(Serializable serializable)
            {
                // A null wrapper converts to null instead of calling ToEnum on a null reference,
                // which would throw NullReferenceException. A non-null wrapper defers to the base
                // ToEnum for the result.
                return serializable == null ? null : serializable.ToEnum();
            }

            /// <summary>
            /// Lets a SoundIDs be assigned directly to a Serializable field or argument without
            /// calling the constructor explicitly.
            /// </summary>
            public static implicit operator Serializable(SoundIDs id)
            {
                // Each conversion allocates a new wrapper, so two conversions of the same
                // identifier give distinct objects. There is no null test here, so a null SoundIDs
                // becomes a non-null wrapper built around null; the reverse conversion maps null
                // to null.
                return new Serializable(id);
            }
        }

        /// <summary>
        /// The constructor is private, so no code outside this class can create instances and the
        /// static fields above form the full set. Adding a sound means adding a field here. The
        /// value goes to the base class, while path and type are kept on this instance.
        /// </summary>
        private SoundIDs(string value, string path, SoundIDsType type) : base(value)
        {
            // Path and Type are assigned only here. Their setters are private and no other member
            // writes them, so both stay fixed for the life of each entry.
            Path = path;
            Type = type;
        }
    }
}

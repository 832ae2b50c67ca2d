/*
 * Runs a two-player battle from match setup to cleanup, with the master and slave player
 * controllers as the shared state most members read. RegisterMasterClient and RegisterSlaveClient
 * store the two controllers, and the battle camera is set up once both exist. SetSeed must come
 * before InitRound, which resets the decks, wires both controllers to the dialog and a new timer,
 * and raises RoundInit. StartRound follows once two start signals arrive. From then on,
 * SetNetworkInput advances one lockstep frame per master/slave input pair, and the round ends in
 * OnRoundEnd, reached either by a death in UpdateLogic or by overtime expiring in
 * OnTimerStateChanged.
 */
using System;
using Battle;
using Photon;
using TaltaTix.Analytics;
using TaltaTix.Dialog;
using TaltaTix.Hope;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Battle.Introduction;
using TaltaTix.Hope.Battle.Timer;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.Tournament;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UserAuthentication;
using static TaltaTix.Hope.UserAuthentication.PVPRank;
using TaltaTix.Hope.Utilities;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Performance;
using TrueSync;
using UnityEngine;
using TaltaTix.Hope.Clans;

namespace TaltaTix.Hope.MainGameplay.Manager
{
  public class MainGameplayManager : MonoSingleton<MainGameplayManager>
  {
    /// <summary>
    /// Counts start-round signals for the current round. IsReadyToStartRound compares it with
    /// exactly 2, and StartRound sets it back to zero.
    /// </summary>
    private int roundReadyCount;
    [SerializeField]
    private PlayerDeckContainer playerDeckContainer;
    /// <summary>
    /// Initialized in InitRound with both animation controllers and stepped in UpdateLogic. Start
    /// subscribes to its border event.
    /// </summary>
    public readonly BattleRange BattleRange = new BattleRange();
    [SerializeField]
    private BattleIntroductionController introductionController;
    public readonly TournamentSpecialModeController TourSpecialMode = new TournamentSpecialModeController();
    public readonly TournamentScoringController TourScoring = new TournamentScoringController();
    public readonly BattleSoundManager BattleSoundManager = new BattleSoundManager();
    /// <summary>
    /// Set by RegisterSlaveClient. MyController, EnemyController and most round methods dereference
    /// both controllers without null checks, so both must be registered before any round work.
    /// </summary>
    private PlayerController slavePlayerController;
    private PlayerController masterPlayerController;
    /// <summary>
    /// Created in Preload. Until then, FixedUpdate and SetNetworkInput skip lag detection.
    /// </summary>
    private LagDetection lagDetection;

    public event Action<BattleResult> BattleEnded;

    public event Action<BattleRoundResult> RoundEnded;

    public event Action RoundInit;

    public event Action RoundStart;

    public event Action OvertimeStarted;

    public event Action OvertimeEnded;

    public HopeUser LocalUser => BattleDataManager.LocalBattleData.Player;

    public HopeUser RemoteUser => BattleDataManager.RemoteBattleData.Player;

    public BattleDialog BattleDialog { get; private set; }

    public BattleDataManager BattleDataManager { get; private set; }

    public BattleTimerStateMachine TimerStateMachine { get; private set; }

    public bool IsRoundActive { get; private set; }

    public FPSCollector FPSCollector { get; private set; }

    public PhotonRTCollector PhotonRTCollector { get; private set; }

    public BattleCameraController CameraController { get; private set; }

    public BattleIntroductionController IntroductionController => introductionController;

    public bool IsInBattle { get; private set; }

    public PVPScene PVPScene { get; private set; }

    /// <summary>
    /// While true, SetNetworkInput discards incoming input entirely, so no network frame advances
    /// and nothing is recorded.
    /// </summary>
    private bool pause = false;

    public void Pause()
    {
      pause = true;
    }
    public void Resume()
    {
      pause = false;
    }

    /// <summary>
    /// Whichever controller is not the local one, decided by asking the slave controller whether it
    /// is local. The GameObject is renamed on every read.
    /// </summary>
    public PlayerController EnemyController
    {
      get
      {
        PlayerController playerController = this.slavePlayerController.IsMyController() ? this.masterPlayerController : this.slavePlayerController;
        if (playerController != null)
          playerController.gameObject.name = "Enemy";
        return playerController;
      }
    }

    /// <summary>
    /// Mirror of EnemyController: the slave controller when it reports itself local, otherwise the
    /// master controller.
    /// </summary>
    public PlayerController MyController
    {
      get
      {
        PlayerController playerController = this.slavePlayerController.IsMyController() ? this.slavePlayerController : this.masterPlayerController;
        if (playerController != null)
          playerController.gameObject.name = "Player";
        return playerController;
      }
    }

    public Randomize Randomizer { get; private set; }

    public void InitMatch(BattleDataManager dataManager)
    {
      this.BattleDataManager = dataManager;
      // The scene comes from the data manager's minimum PVP rank by default. Tournament battles
      // replace it below.
      this.PVPScene = BattleDataManager.GetMinPVPRank().Scene;

      if (BattleController.Instance.Type == BattleType.TournamentPVP)
      {
        PVPScene = ClanSystem.Instance.PlayerClan.TournamentManager.GetCurrentTournamentData().Scene;
        if (this.PVPScene == PVPScene.Random)
        {
          // The seed comes from the room ID, so within one runtime the same room ID always picks
          // the same scene. For an enum with five values, sceneCount is 4 and Next(0, 4) returns
          // an integer from 0 to 3.
          int roomSeed = BattleDataManager.RoomID.GetHashCode();
          System.Random rand = new System.Random(roomSeed);
          int sceneCount = System.Enum.GetValues(typeof(TaltaTix.Hope.UserAuthentication.PVPRank.PVPScene)).Length - 1;
          this.PVPScene = (PVPScene)rand.Next(0, sceneCount);
        }
        var ruleIds = ClanSystem.Instance.PlayerClan.TournamentManager.GetCurrentTournamentData().RulesID;
        var rules = TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData.GetTournamentRulesLiveOpsByIDs(ruleIds);
        var specialModeIds = ClanSystem.Instance.PlayerClan.TournamentManager.GetCurrentTournamentData().SpecialModesID;
        var specialModes = TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData.GetTournamentSpecialModesLiveOpsByIDs(specialModeIds);
        // Tournament special modes and scoring rules are activated only for tournament battles.
        // Their per-round hooks run in InitRound and UpdateLogic, and CleanUp deactivates them.
        TourSpecialMode.Activate(specialModes);
        TourScoring.Activate(rules);
      }

      this.IsInBattle = true;
      if (BattleController.Instance.Type == BattleType.Replay)
      {
        HopeAnalytics.Instance.Battle.LogWatchReplay();
        // A replay tags errors with the room ID of the recorded match, not the live data manager's
        // room.
        HopeErrorTrackerHelper.SetRoomID(ReplayManager.Instance.MatchResultData.RoomID);
      }
      else
      {
        HopeAnalytics.Instance.Battle.LogBattleStart();
        HopeErrorTrackerHelper.SetRoomID(this.BattleDataManager.RoomID);
      }
    }

    public void InitPerformanceCollectors()
    {
      // Each collector is created at most once, so repeated calls are harmless. The round-trip
      // collector is only made while Photon is connected and not in offline mode.
      if (this.FPSCollector == null)
      {
        this.FPSCollector = PerformanceStatsCollector<FPSCollector>.Create();
        this.FPSCollector.StartCounter(0.5f);
      }

      if (this.PhotonRTCollector == null && PhotonNetwork.connected && !PhotonNetwork.offlineMode)
      {
        this.PhotonRTCollector = PerformanceStatsCollector<PhotonRTCollector>.Create();
        this.PhotonRTCollector.StartCounter(0.5f);
      }
    }

    public void InitRound(bool tutorialRound)
    {
      this.IsRoundActive = false;
      Debug.Assert(this.MyController.PlayerBattleData != this.EnemyController.PlayerBattleData, "Incorrect battle data assignment");
      Debug.Assert(this.MyController.PlayerBattleData.Player.PlayerId == PlayerManagement.CurrentPlayer.Profile.PlayerId,
          "Battle data player ID mismatch");
      var gameConfig = TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig;
      // Both controllers are initialized before MaxHP is read, so the values passed to the dialog
      // come from the freshly initialized state.
      PlayerController myController = this.MyController;
      PlayerController pc = this.GetOtherPlayerController(myController);
      myController.Init();
      pc.Init();
      FP maxHp = myController.BattleController.MaxHP;
      FP opponentMaxHp = pc.BattleController.MaxHP;
      // Draws count for both sides. For example, 1 win, 1 loss and 1 draw shows 2 for the player
      // and 2 for the opponent.
      int playerRoundScore = this.BattleDataManager.GetBattleResult().RoundsWins + this.BattleDataManager.GetBattleResult().RoundsDraw;
      int opponentRoundScore = this.BattleDataManager.GetBattleResult().RoundsLost + this.BattleDataManager.GetBattleResult().RoundsDraw;
      this.BattleDialog.ShowPlayerInfo(myController, this.LocalUser, gameConfig.StaminaMaxFP.AsFloat(), playerRoundScore);
      this.BattleDialog.ShowOpponentInfo(pc, this.RemoteUser, gameConfig.StaminaMaxFP.AsFloat(), opponentRoundScore);
      // The seeds are the ones stored by SetSeed, so SetSeed has to run first for both decks to
      // start in the intended order.
      playerDeckContainer.PlayerDeck.Reset(localSeed);
      playerDeckContainer.EnemyDeck.Reset(remoteSeed);
      BattleDialog.InitCardDeck();
      // These subscriptions, and the HP and stamina ones below, are removed in OnRoundEnd. Each
      // InitRound needs a matching OnRoundEnd, or the handlers fire more than once per event.
      myController.CardUseStarted += this.OnCardConsumed;
      pc.CardUseStarted += this.OnRemoteCardConsumed;
      Debug.Assert(this.masterPlayerController != null, "Master player controller doesn't exist!");
      Debug.Assert(this.slavePlayerController != null, "Slave player controller doesn't exist!");
      this.masterPlayerController.Avatar.ShowWeapons(true);
      this.slavePlayerController.Avatar.ShowWeapons(true);
      // A fresh timer machine is built every round. It is disabled in tutorial rounds, and then
      // UpdateLogic still ticks it but no overtime can begin.
      this.TimerStateMachine = new BattleTimerStateMachine();
      this.TimerStateMachine.StateChanged += this.OnTimerStateChanged;
      this.TimerStateMachine.OvertimeReduceHPRatio += this.OnOvertimeReduceHP;
      this.TimerStateMachine.Enabled = !tutorialRound;
      this.BattleDialog.EnableTimer(!tutorialRound);
      this.BattleRange.Init(this.masterPlayerController.AnimationController, this.slavePlayerController.AnimationController);
      // Cards stay locked until StartRound enables them.
      BattleDialog.SetCardsInteractable(false);
      myController.BattleController.HPChanged += new Action<BattleActionTransaction>(this.BattleDialog.UpdatePlayerHP);
      myController.BattleController.StaminaChanged += new Action<FP>(this.BattleDialog.UpdatePlayerStamina);
      pc.BattleController.HPChanged += new Action<BattleActionTransaction>(this.BattleDialog.UpdateOpponentHP);
      pc.BattleController.StaminaChanged += new Action<FP>(this.BattleDialog.UpdateOpponentStamina);
      this.masterPlayerController.PerkController.OnStart();
      this.slavePlayerController.PerkController.OnStart();
      this.TourSpecialMode.OnNewRound();
      this.TourScoring.OnNewRound();
      // RoundInit is raised last, after all wiring, so listeners see a fully prepared round.
      if (this.RoundInit == null)
        return;
      this.RoundInit();
    }

    public void OnReceivedStartRoundSignal()
    {
      // The round starts on exactly the second signal. A third signal before StartRound resets the
      // counter would leave it at 3 and never match.
      ++this.roundReadyCount;
      if (!this.IsReadyToStartRound())
        return;
      this.StartRound();
    }

    public void SendStartRoundSignal()
    {
      // Both controllers send a signal. Each arrival is expected to come back through
      // OnReceivedStartRoundSignal.
      this.masterPlayerController.SendStartRoundSignal();
      this.slavePlayerController.SendStartRoundSignal();
    }

    public bool IsReadyToStartRound()
    {
      return this.roundReadyCount == 2;
    }

    public void OnCardInputReceived(string cardID, bool localPlayer)
    {
      // Card input from a replay is shown in the dialog. It is silently dropped once the dialog is
      // gone, which the assert only tolerates after the round has ended.
      Debug.Assert(this.BattleDialog != null || !this.IsRoundActive, "OnCardInputReceived, BattleDialog missing while the round is still active");
      if (this.BattleDialog == null)
        return;
      this.BattleDialog.SelectCardReplay(cardID, localPlayer);
    }

    public void OnCardSelected(PlayerBattleCard card)
    {
      this.MyController.SendCard(card);
    }

    private void OnTimerStateChanged(BattleTimerStateType oldState, BattleTimerStateType newState)
    {
      // A death already ends the round in UpdateLogic, so leaving overtime with someone dead does
      // nothing here.
      bool isDead = this.masterPlayerController.BattleController.IsDead || this.slavePlayerController.BattleController.IsDead;
      if (newState == BattleTimerStateType.Overtime)
      {
        this.BattleDialog.StartOvertime();
        if (this.OvertimeStarted != null)
          this.OvertimeStarted();
        this.BattleSoundManager.OnOvertimeStarted();
      }
      else
      {
        // Only the transition out of overtime decides a round here. Other state changes that do
        // not enter overtime are ignored.
        if (oldState != BattleTimerStateType.Overtime || isDead)
          return;
        this.BattleDialog.EndOvertime();
        // The round is judged on HP ratio, not raw HP. For example, master 30/100 = 0.3 against
        // slave 50/200 = 0.25 makes the slave the loser. Equal ratios leave loser null, which
        // OnRoundEnd treats as a draw.
        FP masterHpRatio = this.masterPlayerController.BattleController.CurrentHP / this.masterPlayerController.BattleController.MaxHP;
        FP slaveHpRatio = this.slavePlayerController.BattleController.CurrentHP / this.slavePlayerController.BattleController.MaxHP;
        PlayerController loser = null;
        if (masterHpRatio < slaveHpRatio)
        {
          loser = this.masterPlayerController;
        }
        else if (slaveHpRatio < masterHpRatio)
        {
          loser = this.slavePlayerController;
        }
        this.OnRoundEnd(loser);
        if (this.OvertimeEnded != null)
          this.OvertimeEnded();
        // Music is restarted from the battle track once overtime ends.
        SoundManager.Instance.Stop(SoundTypeID.Music, false, 0.0f);
        this.BattleSoundManager.PlayMusic();
      }
    }

    private void OnOvertimeReduceHP(FP hpRatioToReduce)
    {
      // Each player loses the same fraction of their own max HP, floored. A ratio of 0.05 with
      // MaxHP 250 gives 12.5, floored to 12.
      this.masterPlayerController.BattleController.ReduceHP(FP.Floor(hpRatioToReduce * this.masterPlayerController.BattleController.MaxHP), BattleTransactionSource.Overtime);
      this.slavePlayerController.BattleController.ReduceHP(FP.Floor(hpRatioToReduce * this.slavePlayerController.BattleController.MaxHP), BattleTransactionSource.Overtime);
    }

    public void StartRound()
    {
      // Resetting currentNetworkFrame makes each round's replay frames start again. The first
      // complete input pair is stored at frame 1, because the counter is incremented before
      // recording.
      this.roundReadyCount = 0;
      this.IsRoundActive = true;
      this.currentNetworkFrame = 0;
      this.BattleDialog.InitTimer();
      BattleDialog.SetCardsInteractable(true);
      this.BattleDialog.SetReplayInteractable(true);
      if (this.RoundStart == null)
        return;
      this.RoundStart();
    }

    /// <summary>
    /// Ends the current round. The dialog handlers are removed by creating new delegates, which
    /// works because removal matches on target and method. A null loser means a draw for both
    /// controllers; otherwise the loser and the other controller are told their outcome.
    /// </summary>
    public void OnRoundEnd(PlayerController loser)
    {
      this.IsRoundActive = false;
      Debug.Assert(this.BattleDialog != null, "Missing battle dialog!");
      this.MyController.CardUseStarted -= this.OnCardConsumed;
      this.GetOtherPlayerController(this.MyController).CardUseStarted -= this.OnRemoteCardConsumed;
      this.MyController.BattleController.HPChanged -= new Action<BattleActionTransaction>(this.BattleDialog.UpdatePlayerHP);
      this.MyController.BattleController.StaminaChanged -= new Action<FP>(this.BattleDialog.UpdatePlayerStamina);
      this.GetOtherPlayerController(this.MyController).BattleController.HPChanged -= new Action<BattleActionTransaction>(this.BattleDialog.UpdateOpponentHP);
      this.GetOtherPlayerController(this.MyController).BattleController.StaminaChanged -= new Action<FP>(this.BattleDialog.UpdateOpponentStamina);
      bool roundDraw = false;
      if (loser == null)
      {
        this.masterPlayerController.OnDraw();
        this.slavePlayerController.OnDraw();
        roundDraw = true;
      }
      else
      {
        loser.OnLose();
        this.GetOtherPlayerController(loser).OnWin();
      }
      PlayerController myController = this.MyController;
      PlayerController otherPlayerController = this.GetOtherPlayerController(myController);
      // Summary from the local player's view. With a null loser, RoundWon is also true, so
      // RoundDraw is what marks a draw. DamageDone and DamageHighest are read from the opponent's
      // damage taken. CloseCall needs a non-losing round with remaining HP ratio at or below the
      // configured threshold.
      BattleRoundResult data = new BattleRoundResult
      {
        RoundWon = myController != loser,
        RoundDraw = roundDraw,
        DamageHighest = otherPlayerController.RoundStatistic.GetHighestDamageTaken(DamageBySource.PlayerDamageSources).AsInt(),
        DamageDone = otherPlayerController.RoundStatistic.GetTotalDamageTaken(DamageBySource.PlayerDamageSources).AsInt(),
        DamageAvoided = myController.RoundStatistic.DamageAvoided.AsInt(),
        RemainingHP = myController.BattleController.CurrentHP.AsInt(),
        RemainingStamina = myController.BattleController.CurrentStamina.AsInt(),
        SuccessDodge = myController.RoundStatistic.SuccessDodge,
        SuccessParry = myController.RoundStatistic.SuccessParry,
        FlawlessVictory = !myController.BattleController.WasHit,
        CloseCall = myController != loser && myController.BattleController.CurrentHP / myController.BattleController.MaxHP <= TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.CloseCallValueFP,
        UsedCards = myController.RoundStatistic.UsedCards,
        FinalHitCardId = myController.BattleController.LastKillingAttackCardId,
        RoundTime = TimerStateMachine.CurrentState.GetElapsedTime().AsFloat(),
        LongestConsecutiveHit = myController.RoundStatistic.LongestConsecutiveHitCount
      };
      if (this.RoundEnded != null)
        this.RoundEnded(data);
      // BattleEnded is raised after RoundEnded, and only once the data manager reports the whole
      // battle as finished.
      if (this.BattleDataManager.BattleFinished && this.BattleEnded != null)
        this.BattleEnded(this.BattleDataManager.GetBattleResult());
      this.masterPlayerController.PlayRoundEndAnimation();
      this.slavePlayerController.PlayRoundEndAnimation();
      this.masterPlayerController.RemoveVFX();
      this.slavePlayerController.RemoveVFX();
      // Music is restarted only if the round ended while the timer was still in overtime.
      if (this.TimerStateMachine == null || this.TimerStateMachine.CurrentState.StateType != BattleTimerStateType.Overtime)
        return;
      SoundManager.Instance.Stop(SoundTypeID.Music, false, 0.0f);
      this.BattleSoundManager.PlayMusic();
    }

    public bool AreAvatarsInstantiated()
    {
      return this.masterPlayerController != null && this.masterPlayerController.AnimationController != null && (this.slavePlayerController != null && this.slavePlayerController.AnimationController != null);
    }

    public void Preload()
    {
      // Sounds for both players' move curves are gathered so they can be preloaded before the
      // battle.
      System.Collections.Generic.List<MoveCurveState> moveCurveStates = new System.Collections.Generic.List<MoveCurveState>();
      moveCurveStates.AddRange(masterPlayerController.AnimationController.MoveCurveStatesList);
      moveCurveStates.AddRange(slavePlayerController.AnimationController.MoveCurveStatesList);

      var sounds = BattleSoundManager.GetSoundIDsFromMoveCurveStates(moveCurveStates);
      BattleSoundManager.PreloadSounds(sounds);

      StatusEffectManager.Instance.Preload();

      var battleDialog = DialogManager.Instance.Factory.Create<BattleDialog>();
      Destroy(battleDialog);

      // From here on, FixedUpdate and each complete network frame feed lag detection.
      this.lagDetection = new LagDetection();
    }

    public void CreateBattleDialog(bool isTournamentMode)
    {
      // An existing dialog is reused. The assert expects the dialog to be the topmost one
      // afterwards.
      if (BattleDialog == null)
      {
        BattleDialog = DialogManager.Instance.Factory.Create<BattleDialog>();
        DialogManager.Instance.ShowDialog(BattleDialog);
      }
      Debug.Assert(DialogManager.Instance.GetTopDialog() == BattleDialog, "Battle dialog created but it's not on top of the stack!");
      BattleDialog.ShowReplayPanel(ReplayManager.Instance.IsReplaying);
      BattleDialog.SetReplayInteractable(false);
      BattleDialog.SetShowTournamentScore(isTournamentMode);
    }

    public void DestroyBattleDialog()
    {
      if (BattleDialog == null)
        return;
      // The reference is cleared after closing, so later calls return early and CreateBattleDialog
      // builds a new dialog.
      BattleDialog.Close();
      this.BattleDialog = null;
    }

    public void CleanUp()
    {
      this.IsInBattle = false;
      this.DestroyBattleDialog();
      this.DisableBattleCamera();
      StatusEffectManager.Instance.DeletePool();
      // Unity's object truthiness makes this false for a missing or destroyed controller. In that
      // case, restoring avatars for the UI is skipped.
      if (this.masterPlayerController && this.slavePlayerController)
      {
        this.masterPlayerController.Avatar.ShowWeapons(true);
        this.slavePlayerController.Avatar.ShowWeapons(true);
        this.masterPlayerController.AnimationController.InitializeForUI();
        this.slavePlayerController.AnimationController.InitializeForUI();
      }
      TourSpecialMode.CleanUp();
      TourScoring.CleanUp();
    }

    public void DisableBattleCamera()
    {
      this.CameraController.Disable();
    }

    public Animator GetCameraAnimator()
    {
      return this.CameraController.GetAnimator();
    }

    /// <summary>
    /// Lockstep frame index. It advances once per complete master/slave input pair, and StartRound
    /// resets it to zero.
    /// </summary>
    public int currentNetworkFrame;

    /// <summary>
    /// Buffers holding each side's input for the current frame until the other side's input
    /// arrives.
    /// </summary>
    private string masterInput;
    private string slaveInput;
    private int localSeed;
    private int remoteSeed;

    /// <summary>
    /// Lockstep step. The first input of a pair is stored and the method returns. The second
    /// completes the pair, advances the frame, runs UpdateLogic with the deltaTime of that second
    /// call, records both inputs and clears the buffers. A repeated input from the same side before
    /// the other arrives overwrites the buffered one.
    /// </summary>
    public void SetNetworkInput(FP deltaTime, string input, bool isMaster)
    {
      if (pause)
        return;
      if (isMaster)
      {
        masterInput = input;
      }
      else
      {
        slaveInput = input;
      }

      if (masterInput == null || slaveInput == null)
        return;

      if (lagDetection != null)
        lagDetection.NetworkUpdate();

      currentNetworkFrame++;

      // UpdateLogic reads masterInput and slaveInput from the fields, so it must run before they
      // are cleared below.
      UpdateLogic(deltaTime);

      if (ReplayManager.Instance.IsRecording)
      {
        var masterPlayerReplayData = ReplayManager.Instance.RoundReplayData.GetPlayerReplayData(masterPlayerController.PlayerBattleData.Player.PlayerId);
        var slavePlayerReplayData = ReplayManager.Instance.RoundReplayData.GetPlayerReplayData(slavePlayerController.PlayerBattleData.Player.PlayerId);
        // Recording keys each input by the player's ID, so the two players need separate replay
        // entries.
        Debug.Assert(masterPlayerReplayData != slavePlayerReplayData, "Both player should have different replay data");

        masterPlayerReplayData.SetInputAtFrame(this.currentNetworkFrame, masterInput);
        slavePlayerReplayData.SetInputAtFrame(this.currentNetworkFrame, slaveInput);
      }
     
      masterInput = null;
      slaveInput = null;
    }

    public void DisableAvatars()
    {
      // EnemyController and MyController are read here, so both controllers must already be
      // registered.
      EnemyController.gameObject.SetActive(false);
      MyController.gameObject.SetActive(false);
    }

    public void EnableAvatars()
    {
      EnemyController.gameObject.SetActive(true);
      MyController.gameObject.SetActive(true);
    }

    private void OnCardConsumed(PlayerBattleCard card)
    {
      // Each local card use is removed from the player's deck and shown in the dialog.
      this.PlayerDeckContainer.PlayerDeck.OnUsedCard(card.GameDataID);
      this.BattleDialog.OnCardConsumed(card);
    }

    private void OnRemoteCardConsumed(PlayerBattleCard card)
    {
      // The opponent's deck and card display are updated only while a replay plays. In live
      // battles this handler does nothing.
      if (!ReplayManager.Instance.IsReplaying)
        return;
      this.PlayerDeckContainer.EnemyDeck.OnUsedCard(card.GameDataID);
      this.BattleDialog.OnCardConsumedOpponent(card);
    }

    private void UpdateLogic(FP deltaTime)
    {
      // Round logic runs in a fixed order for both players: timer, stat refresh, input-driven
      // logic, special modes, non-passive perks, then pending transactions. Only after that is
      // death checked.
      if (this.IsRoundActive)
      {
        if (this.TimerStateMachine != null)
        {
          this.TimerStateMachine.Update(deltaTime);
          if (this.BattleDialog != null)
            this.BattleDialog.SetTimerText(this.TimerStateMachine.GetDisplayTime());
        }
        this.masterPlayerController.BattleController.UpdateStats();
        this.slavePlayerController.BattleController.UpdateStats();
        this.masterPlayerController.UpdateTransactionalLogic(deltaTime, this.masterInput);
        this.slavePlayerController.UpdateTransactionalLogic(deltaTime, this.slaveInput);
        TourSpecialMode.UpdateTransactionalLogic(deltaTime);
        this.masterPlayerController.PerkController.ProcessNonPassivePerks();
        this.slavePlayerController.PerkController.ProcessNonPassivePerks();
        this.masterPlayerController.BattleController.ProcessPendingTransactions();
        this.slavePlayerController.BattleController.ProcessPendingTransactions();
        bool isDead = this.masterPlayerController.BattleController.IsDead || this.slavePlayerController.BattleController.IsDead;
        bool animating = this.masterPlayerController.PlayerBattleState.IsHitting || this.slavePlayerController.PlayerBattleState.IsHitting;
        // A death ends the round only once neither player is mid-hit, so the final hit finishes
        // playing first. If both are dead, loser is null and the round is a draw.
        if (isDead && !animating)
        {
          if (this.masterPlayerController.BattleController.IsDead)
          {
            this.OnRoundEnd(this.slavePlayerController.BattleController.IsDead ? null : this.masterPlayerController);
          }
          else if (this.slavePlayerController.BattleController.IsDead)
          {
            this.OnRoundEnd(this.slavePlayerController);
          }
        }
      }
      // This part runs every frame even between rounds, so animation, passive perks and range keep
      // updating after the round ends.
      this.masterPlayerController.UpdateNormalLogic(deltaTime);
      this.slavePlayerController.UpdateNormalLogic(deltaTime);
      this.masterPlayerController.PerkController.Update(deltaTime);
      this.slavePlayerController.PerkController.Update(deltaTime);
      this.masterPlayerController.PerkController.ProcessPassivePerks();
      this.slavePlayerController.PerkController.ProcessPassivePerks();
      this.BattleRange.Update();
      // UpdateCardsInteractability runs only while a battle dialog exists.
      if (this.BattleDialog == null)
        return;
      this.MyController.UpdateCardsInteractability();
    }

    public FP GetStaminaRegenMultiplier()
    {
      // Without a timer machine the multiplier is 0, so there is no regen before the first
      // InitRound. Otherwise the timer state and tournament multipliers are combined, e.g. 1.5 × 2
      // = 3.
      FP timerMultiplier = this.TimerStateMachine == null ? (FP)0 : this.TimerStateMachine.CurrentState.StaminaRegenMultiplier;
      FP tournamentMultiplier = TourSpecialMode.StaminaRegenRateMultiplier;
      return timerMultiplier * tournamentMultiplier;
    }

    public FP GetAnimationSpeedMultiplier()
    {
      // Normal speed (1) until a timer machine exists.
      return this.TimerStateMachine == null ? FP.One : this.TimerStateMachine.CurrentState.AnimationSpeedMultiplier;
    }

    public FP GetBattleTimeLeft()
    {
      // Reads 0 until InitRound creates a timer machine.
      return this.TimerStateMachine == null ? (FP)0 : this.TimerStateMachine.CurrentState.TimeLeft;
    }

    public PlayerDeckContainer PlayerDeckContainer => this.playerDeckContainer;

    private void Start()
    {
      this.Randomizer = new Randomize();

      // The camera controller must sit on the same GameObject. SetBattleCamera uses it once both
      // players are registered.
      CameraController = GetComponent<BattleCameraController>();
      BattleRange.ArenaBoderReached += OnArenaBorderReached;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {

      // Lag detection gets a fixed-step tick here, alongside the per-network-frame tick in
      // SetNetworkInput.
      if (this.lagDetection != null)
        this.lagDetection.FixedUpdate();
    }

    public void SetSeed(int gameplaySeed, int localSeedValue, int remoteSeedValue)
    {
      // The local and remote seeds are only stored here. InitRound uses them to reset the two
      // decks. While recording, all three seeds go into the round's replay data.
      Randomizer.SetSeed(gameplaySeed);
      this.localSeed = localSeedValue;
      this.remoteSeed = remoteSeedValue;

      if (ReplayManager.Instance.IsRecording)
      {
        ReplayManager.Instance.RoundReplayData.SetSeed(gameplaySeed, localSeedValue, remoteSeedValue);
      }
    }

    public void RegisterMasterClient(PlayerController controller)
    {
      // Either registration order works. The camera is configured when the second controller
      // arrives, and again on any later registration.
      masterPlayerController = controller;

      SetBattleCamera();
    }

    public void RegisterSlaveClient(PlayerController controller)
    {
      slavePlayerController = controller;

      SetBattleCamera();
    }

    private void SetBattleCamera()
    {
      if(masterPlayerController != null && slavePlayerController != null)
      {
        // The camera follows the local player's animation controller and targets the other
        // player's transform.
        CameraController.Init(Camera.main, MyController.AnimationController, GetOtherPlayerController(MyController).AnimationController.transform, MyController.Avatar.WeaponType);
        CameraController.Enable();
      }
    }

    private void OnArenaBorderReached(AnimationController animationController)
    {
      // Border hits are routed to the controller that owns the reporting animation controller. An
      // unmatched controller is ignored.
      if (masterPlayerController.AnimationController == animationController)
      {
        masterPlayerController.PlayerBattleState.OnArenaBorderReached();
      }
      else if (slavePlayerController.AnimationController == animationController)
      {
        slavePlayerController.PlayerBattleState.OnArenaBorderReached();
      }
    }

    public PlayerController GetOtherPlayerController(PlayerController pc)
    {
      // Anything other than the master controller, including null, returns the master controller.
      return pc == masterPlayerController ? slavePlayerController : masterPlayerController;
    }
  }
}

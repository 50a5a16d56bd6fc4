/*
 * Runs a selectable set of trials at one interactable station and records results in the player
 * profile. Interacting opens the trial menu and listens for a start or a cancel. A start marks
 * this group as CurrentRunning, refills the player, subscribes to progress, money and spawn-effect
 * events, and hooks the chosen trial's win and lose callbacks. Both outcomes end in FinalizeTrial,
 * which removes those subscriptions and clears the running state; a win also grants the reward on
 * first completion and keeps the best time. An optional teleporter can then appear to bring the
 * player back here.
 */
using System.Collections;
using JetBrains.Annotations;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using UnityEngine.Timeline;

public class TrialGroup : Interactable
{
    [SerializeField]
    private bool spawnTeleporterOnWin;

    [SerializeField]
    private bool spawnTeleporterOnLose;

    [SerializeField]
    private InteractableGeneric teleporter;

    [SerializeField]
    private Transform teleporterTarget;

    [SerializeField]
    private SavableState mainSavable;

    [SerializeField]
    private Transform trialRoot;
    
    /// <summary>
    /// Filled lazily by Trials; the array index is the trial ID used everywhere else.
    /// </summary>
    private Trial[] _trials;

    [SerializeField]
    private LocalizedString displayName;
    [SerializeField]
    private LocalizedString promptText;
    public override string PromptText => promptText.GetLocalizedString();

    [SerializeField]
    private LocalizedString winText;

    [SerializeField]
    private LocalizedString loseText;

    [SerializeField]
    private Transform progressFill;

    /// <summary>
    /// -1 while no trial runs; set on start and reset in FinalizeTrial.
    /// </summary>
    private int _activeTrialID = -1;

    [SerializeField]
    private Transform spawnProjectileOrigin;

    [SerializeField]
    [FormerlySerializedAs("onFightBegan")]
    private UltEvent onTrialBegan;

    [FormerlySerializedAs("onFightComplete")]
    [SerializeField]
    private UltEvent onTrialComplete;

    [SerializeField]
    private UltEvent onTrialEnd;

    [SerializeField]
    private GenericEffect trialObjectFX;
    
    [SerializeField]
    private EffectBase trialObjectSpawnFX;

    [SerializeField]
    private int id = -1;

    /// <summary>
    /// Non-null while a trial from this group runs; Reward.Grant banks money on it, and range
    /// prompts are suppressed in the meantime.
    /// </summary>
    public static TrialGroup CurrentRunning;
    /// <summary>
    /// Set on entering range and cleared on any exit.
    /// </summary>
    public static TrialGroup CurrentInRange;

    private Trial[] Trials
    {
        get
        {
            // Rebuilt whenever null or empty. Slots follow child order, and an inactive child
            // leaves null at its index so later IDs keep their positions.
            if (_trials == null || _trials.Length == 0)
            {
                _trials = new Trial[trialRoot.transform.childCount];

                for (int i = 0; i < _trials.Length; i++)
                    if (trialRoot.GetChild(i).gameObject.activeSelf)
                        _trials[i] = trialRoot.GetChild(i).GetComponent<Trial>();
            }

            return _trials;
        }
    }

    private bool InProgress => _activeTrialID >= 0;

    [SerializeField]
    private bool isCrucible;
    
    [SerializeField]
    private int crucibleID;

    [SerializeField]
    private int[] crucibleWavesQuickStart;
    
    [SerializeField]
    private bool overrideStartSet;

    [SerializeField]
    private int overriddenStartSet;
    
    public int TrialCount => Trials.Length;
    public string DisplayName => displayName.GetLocalizedString();
    public bool IsCrucible => isCrucible;
    public int CrucibleID => crucibleID;
    public int[] CrucibleWavesQuickStart => crucibleWavesQuickStart;

    public int MoneyDropsAccumulated { get; set; }

    [UsedImplicitly]
    public void RegisterDiscovered()
    {
        // The flag name joins the scene ID and the group id: scene S with id 3 gives "S.t3".
        PlayerProfile.AddWorldFlag($"{LevelManager.ActiveSceneID}.t{id}");
    }

    public Reward GetReward(int fightID)
    {
        return Trials[fightID].Reward;
    }

    public string GeTrialName(int fightID)
    {
        return Trials[fightID].DisplayName;
    }
    
    public string GetGoalString(int fightID)
    {
        return Trials[fightID].GoalString;
    }

    public string GetExtraInfo(int fightID)
    {
        return Trials[fightID].ExtraInfo;
    }
    
    public float GetBestTime(int fightID)
    {
        // -1 stands for never completed.
        if (!IsTrialCompleted(fightID))
            return -1;

        return GetCompletion(fightID).recordTime;
    }

    public bool IsTrialCompleted(int fightID)
    {
        if (LevelManager.DBG_UnlockAllTrials)
            return true;
        
        // Records are matched on scene, this group's id and trial index together.
        return PlayerProfile.Current.combatTrialsCompleted.Exists(x =>
            x.sceneID == LevelManager.ActiveSceneID &&
            x.trialGroupID == id &&
            x.battleID == fightID);
    }

    private CombatTrialCompletion GetCompletion(int fightID)
    {
        return PlayerProfile.Current.combatTrialsCompleted.Find(x =>
            x.sceneID == LevelManager.ActiveSceneID &&
            x.trialGroupID == id &&
            x.battleID == fightID);
    }

    public int GetTimeLimit(int fightID)
    {
        return Trials[fightID].TimeLimit;
    }

    public bool IsFullyCompleted()
    {
        // Full completion is judged by the last trial alone.
        return IsTrialCompleted(TrialCount - 1);
    }

    private void Awake()
    {
        if (progressFill)
            _maxProgressYScale = progressFill.localScale.y;
    }

    public override void OnPlayerEntered()
    {
        CurrentInRange = this;
        _playerInRange = true;

        // No prompt is raised while any group's trial runs.
        if (CurrentRunning)
            return;

        if (!InProgress)
            EventCenter.Invoke(new InteractableInRangeEvent(this));
    }
    
    public override void OnPlayerExited()
    {
        CurrentInRange = null;
        _playerInRange = false;
        
        if (CurrentRunning) return;
        
        if (!InProgress)
            EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    protected override void OnInteracted()
    {
        // Both listeners are removed together in OnInteractionEnded.
        EventCenter.Invoke(new MenuInteractionSubmitEvent<TrialGroup>(this));
        EventCenter.AddListener<TrialGroupSubmittedTrialStartEvent>(OnSubmitTrialStart);
        EventCenter.AddListener<MenuInteractionCancelEvent<TrialGroup>>(OnClosedMenu);
    }
    
    private void OnClosedMenu(MenuInteractionCancelEvent<TrialGroup> e)
    {
        EndInteraction();
    }

    protected override void OnInteractionEnded()
    {
        EventCenter.RemoveListener<MenuInteractionCancelEvent<TrialGroup>>(OnClosedMenu);
        EventCenter.RemoveListener<TrialGroupSubmittedTrialStartEvent>(OnSubmitTrialStart);
        EventCenter.Invoke(new InteractionStoppedEvent<TrialGroup>(this));
    }

    private void OnTrialProgressUpdated(TrialProgressUpdatedEvent e)
    {
        if (progressFill)
            progressFill.localScale = progressFill.localScale.WithY(Mathf.FloorToInt((1 - e.progress) * _maxProgressYScale));
    }

    private void OnShouldDropAccumulatedTrialMoney(ShouldDropAccumulatedTrialMoney e)
    {
        DropSpawner.DropMoney(MoneyDropsAccumulated, spawnProjectileOrigin.position, 4, true);
        // Reset so the same money is not dropped again on a win.
        MoneyDropsAccumulated = 0;
    }
    
    private void OnEnemySpawnFXBegin(TrialEnemySpawnFXBegin e)
    {
        trialObjectSpawnFX?.Play();
    }

    private void OnSubmitTrialStart(TrialGroupSubmittedTrialStartEvent e)
    {
        if (progressFill)
            progressFill.localScale = progressFill.localScale.WithY(_maxProgressYScale);

        CurrentRunning = this;

        EventCenter.AddListener<TrialProgressUpdatedEvent>(OnTrialProgressUpdated);
        EventCenter.AddListener<ShouldDropAccumulatedTrialMoney>(OnShouldDropAccumulatedTrialMoney);
        EventCenter.AddListener<TrialEnemySpawnFXBegin>(OnEnemySpawnFXBegin);
        // Hides this group's prompt for the duration of the trial.
        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));

        // Health and rage are refilled here and again in FinalizeTrial.
        LevelManager.Player.Health.RestoreFull();
        LevelManager.Player.Rage.RestoreFull();
        MoneyDropsAccumulated = 0;

        // A crucible always runs trial 0 as a Fight and picks its starting wave set. It uses the
        // override when enabled, else 1 for a menu choice of 0 or below, else
        // crucibleWavesQuickStart[choice - 1], so choice 2 reads the second entry.
        if (isCrucible)
        {
            _activeTrialID = 0;

            if (overrideStartSet)
            {
                ((Fight)Trials[_activeTrialID]).StartFromSet = overriddenStartSet;
            }
            else
            {
                ((Fight)Trials[_activeTrialID]).StartFromSet = e.id <= 0 ? 1 : crucibleWavesQuickStart[e.id - 1];
            }
        }
        else
        {
            _activeTrialID = e.id;
        }

        // FinalizeTrial unhooks these through _activeTrialID, so the ID must stay unchanged until
        // then.
        Trials[_activeTrialID].onComplete += OnWin;
        Trials[_activeTrialID].onLose += OnLose;
        Trials[_activeTrialID].Begin();

        onTrialBegan.Invoke();

        trialObjectFX.Play();
        
        // Removes a teleporter left by an earlier result.
        TurnOffTeleporter();
    }

    /// <summary>
    /// Compared squared against the squared distance, so the lose teleporter appears only beyond
    /// 300 units.
    /// </summary>
    const float spawnTeleporterOnLoseMinDistance = 300;

    private void TeleportPlayer()
    {
        StartCoroutine(DoTeleport());
    }

    /// <summary>
    /// Waits a frame, hides the teleporter and sends the player out with gravity off and drag
    /// raised while the screen fades. After 0.75 s it moves the player to this group and resets the
    /// camera, and a frame later it restores gravity and fades back in.
    /// </summary>
    private IEnumerator DoTeleport()
    {
        yield return null;
        TurnOffTeleporter();

        var player = LevelManager.Player;
        var mov = (Zalvavia.Physics.CharacterMovementCustom)player.Movement;
        player.FSMOwner.SendEvent("TP_OUT");
        player.Immune = true;
        mov.dontStopForcesOnGravityDisable = true;
        mov.AffectedByGravity = false;
        mov.Drag = 2.35f;
        mov.YDragEnabled = true;
        ScreenUtility.FadeOut(null, 0.3f, 0.4f);
        yield return new WaitForSeconds(0.75f);
        mov.SetPosition(transform.position);
        CameraFollowProxy.ResetFollow();
        player.TP_IN = true;
        yield return null;
        mov.dontStopForcesOnGravityDisable = false;
        mov.AffectedByGravity = true;
        ScreenUtility.FadeIn(null, 0.2f, 0.3f);
    }
    
    /// <summary>
    /// Places the teleporter 50 units above the player, leading back to this group;
    /// _teleporterActive lets TurnOffTeleporter skip when none is shown.
    /// </summary>
    private void TurnOnTeleporter()
    {
        _teleporterActive = true;
        teleporter.gameObject.SetActive(true);
        teleporter.transform.position = LevelManager.Player.transform.position.PlusY(50);
        teleporterTarget.position = transform.position;
        teleporter.onInteractionBegan.DynamicCalls += TeleportPlayer;
    }

    private void TurnOffTeleporter()
    {
        if (!_teleporterActive) return;

        teleporter.gameObject.SetActive(false);
        teleporter.onInteractionBegan.DynamicCalls -= TeleportPlayer;
        _teleporterActive = false;
    }

    private void OnWin()
    {
        var completion = GetCompletion(_activeTrialID);

        // No record yet means first completion, the only time the reward is granted.
        if (completion == default)
        {
            Trials[_activeTrialID].Reward.Grant();
            SaveSystem.SavePlayerProfile();
        }

        // A record with no stored scene ID counts as none, so a new entry is added with this run's
        // time.
        if (string.IsNullOrEmpty(completion.sceneID))
        {
            PlayerProfile.Current.combatTrialsCompleted.Add(new CombatTrialCompletion(LevelManager.ActiveSceneID, id,
                _activeTrialID, Trials[_activeTrialID].TimeElapsed));
            SaveSystem.SavePlayerProfile();
        }
        else if (completion.recordTime > Trials[_activeTrialID].TimeElapsed)
        {
            int findIndex = PlayerProfile.Current.combatTrialsCompleted.FindIndex(x =>
                x.sceneID == LevelManager.ActiveSceneID
                && x.trialGroupID == id
                && x.battleID == _activeTrialID);

            PlayerProfile.Current.combatTrialsCompleted[findIndex] = new CombatTrialCompletion(
                LevelManager.ActiveSceneID, id,
                _activeTrialID, Trials[_activeTrialID].TimeElapsed);
            SaveSystem.SavePlayerProfile();
        }

        // Money banked on this group during the trial drops here as pickups.
        DropSpawner.DropMoney(MoneyDropsAccumulated, spawnProjectileOrigin.position, 4, true);

        onTrialComplete.Invoke();

        if (winText != null)
        {
            AnnouncementUI.SetColor(Color.white);
            AnnouncementUI.Show(winText.GetLocalizedString());
        }

        if (spawnTeleporterOnWin) 
            TurnOnTeleporter();
       
        FinalizeTrial();
    }

    private void OnLose()
    {
        if (loseText != null)
        {
            AnnouncementUI.SetColor(new Color(1f, 0.4f, 0.4f));
            AnnouncementUI.Show(loseText.GetLocalizedString());
        }

        FinalizeTrial();

        // The lose teleporter appears only when the player ended more than 300 units away.
        if (spawnTeleporterOnLose && Vector2.SqrMagnitude(LevelManager.Player.Position - transform.position.XY()) > spawnTeleporterOnLoseMinDistance * spawnTeleporterOnLoseMinDistance)
        {
            TurnOnTeleporter();
        }
    }

    /// <summary>
    /// Shared end of win and lose. It removes the event subscriptions and trial hooks added at
    /// start and resets money, bar and player. Only then does it clear CurrentRunning and
    /// _activeTrialID, since the unhooking still reads the active ID.
    /// </summary>
    private void FinalizeTrial()
    {
        onTrialEnd.Invoke();
        MoneyDropsAccumulated = 0;
        LevelManager.Player.Health.RestoreFull();
        LevelManager.Player.Rage.RestoreFull();

        if (progressFill)
            progressFill.localScale = progressFill.localScale.WithY(_maxProgressYScale);

        EventCenter.RemoveListener<TrialProgressUpdatedEvent>(OnTrialProgressUpdated);
        EventCenter.RemoveListener<ShouldDropAccumulatedTrialMoney>(OnShouldDropAccumulatedTrialMoney);
        EventCenter.RemoveListener<TrialEnemySpawnFXBegin>(OnEnemySpawnFXBegin);

        Trials[_activeTrialID].onComplete -= OnWin;
        Trials[_activeTrialID].onLose -= OnLose;
        
        trialObjectFX.Stop();

        CurrentRunning = null;
        _activeTrialID = -1;

        // Restores the prompt if the player is still in range.
        if (_playerInRange)
            EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    private bool _playerInRange;
    private float _maxProgressYScale;

    /// <summary>
    /// True while the teleporter is shown and subscribed.
    /// </summary>
    private bool _teleporterActive;
}

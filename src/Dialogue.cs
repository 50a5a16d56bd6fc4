/*
 * Plays a scripted conversation in the shared dialogue menu, one statement at a time.
 * StartDialogue optionally takes over input through a ScenarioInputHandler and broadcasts a start
 * event. After an optional initialDelay, ProceedFirst configures and opens the menu. ShowStatement
 * then types each statement out with pauses after punctuation and periodic typing sounds, while
 * Update lets continue input speed up the typing. When a statement is finished, the coroutine
 * waits for input, or auto-advances if there is no input handler, bumps the index and calls
 * Proceed again; Proceed ends the dialogue once the index passes the last statement. The static
 * fields are shared by every Dialogue instance.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using Cinemachine;
using Zalvavia.UI;
using Zalvavia.Input;
using JetBrains.Annotations;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Serialization;

public class Dialogue : MonoBehaviour
{
    /// <summary>
    /// Shared by all dialogues: set true in StartDialogue and cleared in EndDialogue or on the
    /// editor skip path.
    /// </summary>
    public static bool isAnyDialogueCurrentlyShown;
    public static float timeLastDialogueFinished;
    public static float timeDialogueStarted;

    [FormerlySerializedAs("targetActor")] [SerializeField]
    private DialogueActor ownerActor;
    [SerializeField]
    private DialogueActor otherActor;
    [SerializeField]
    private List<DialogueStatement> dialogueStatements;
    
    [SerializeField]
    private bool onlyProceedWithScript;
    [SerializeField]
    private bool forcePlayerFaceTowards;
    [SerializeField]
    private float yOffset;
    [SerializeField, FormerlySerializedAs("dontShowSpeakers")]
    private bool monologueMode;
    [SerializeField]
    private float initialDelay;
    [SerializeField]
    private float tillSkippableDelay;
    [SerializeField]
    private ScenarioInputHandler inputHandler;
    /// <summary>
    /// Characters left until the next typing sound may play; PlayTypeSound counts it down and
    /// SetTypingSoundOnCooldown refills it.
    /// </summary>
    private int _typingSoundCounter;
    
    [SerializeField]
    private UltEvent onDialogueStart;
    [SerializeField]
    private UltEvent onDialogueFinished;

    [SerializeField]
    private float releaseInputOnEndDelay;

    [SerializeField]
    private SubtitleDelays subtitleDelays = new SubtitleDelays();
    
    [SerializeField]
    private bool otherActorIsPlayer = true;
    [SerializeField]
    private bool vignette = true;
    [SerializeField]
    private bool autoOffInputHandling = true;

    private bool _isPrinting;
    private bool _isSpedUp;
    /// <summary>
    /// Alternates between 0 and 1 while sped up, so every second character is revealed without a
    /// delay or sound.
    /// </summary>
    private int _charsSkippedWhenSpedUp = 0;

    /// <summary>
    /// Equal to or below DelayPrint's cutoff, so sped-up characters get no wait at all.
    /// </summary>
    private const float SPED_UP_DELAY = 0.01f;
    private bool _DBG_Skipped;
    
    public UltEvent OnDialogueFinished => onDialogueFinished;
    public UltEvent OnDialogueStart => onDialogueStart;
    public DialogueActor OwnerActor { private get => ownerActor; set => ownerActor = value; }
    /// <summary>
    /// Resolves to the player's actor whenever otherActorIsPlayer is set, whatever was assigned to
    /// otherActor.
    /// </summary>
    public DialogueActor OtherActor { private get => otherActorIsPlayer ? LevelManager.Player.DialogueActor : otherActor; set => otherActor = value; }

    private int _currentStatementIndex;
    /// <summary>
    /// Valid only while the index is within the list; EndDialogue sets it to -1.
    /// </summary>
    public DialogueStatement CurrentStatement => dialogueStatements[_currentStatementIndex];
    private DialogueActor SpeakingActor =>
        CurrentStatement.isOtherActor ? OtherActor : OwnerActor;
    
    private AudioEffect _playerTypeSound => LevelManager.Player.DialogueActor.TypingSound;
    
    private void Awake()
    {
        // Every Dialogue's Awake resets these shared timestamps far into the past, so time checks
        // such as timeDialogueStarted + tillSkippableDelay start out already passed.
        timeLastDialogueFinished = -100f;
        timeDialogueStarted = -100f;
        // Cleared only near level load, so a dialogue object woken later in the level does not
        // hide one that is already running.
        if (Time.timeSinceLevelLoad < 0.1f)
            isAnyDialogueCurrentlyShown = false;
    }

    [UsedImplicitly]
    public void StartDialogue()
    {
        // An empty statement list or an inactive object returns without firing any event or
        // opening the menu.
        if (dialogueStatements.Count == 0)
            return;
        
        if (!gameObject.activeInHierarchy)
            return;
        
        // The editor skip path fires onDialogueFinished directly and never opens the menu or
        // touches input.
        if (Application.isEditor && PlayerPreferences.skipDialogues) {
            isAnyDialogueCurrentlyShown = false;
            onDialogueFinished.Invoke();
            return;
        }

        if (inputHandler)
        {
            ScenarioInputHandler.shouldShowVignette = vignette;
            inputHandler.StartHandling();
        }
        
        // The event argument is true when there is no input handler, that is, when the dialogue
        // advances on timers.
        EventCenter.Invoke(new DialogueStartedEvent(inputHandler == null));
        isAnyDialogueCurrentlyShown = true;
        
        if (inputHandler)
            ScenarioInputHandler.SilentReset();
        if (initialDelay > 0)
            StartCoroutine(StartDelayed());
        else
        {
            // Set here on the immediate path; with initialDelay StartDelayed sets it after the
            // wait.
            timeDialogueStarted = Time.time;
            ProceedFirst();
        }
    }

    private IEnumerator StartDelayed()
    {
        yield return new WaitForSeconds(initialDelay);
        timeDialogueStarted = Time.time;
        ProceedFirst();
    }

    private void ProceedFirst()
    {
        if (forcePlayerFaceTowards)
            LevelManager.Player.Flippable.Face(transform);
        DialogueMenu.SetTextAlignment(monologueMode ? TextAlignmentOptions.Center : TextAlignmentOptions.TopLeft);
        DialogueMenu.SetMonologue(monologueMode);
        DialogueMenu.SetMonologue(monologueMode);
        DialogueMenu.SetYOffset(yOffset);
        DialogueMenu.Open();
        onDialogueStart.Invoke();

        _currentStatementIndex = 0;
        Proceed();
    }
    
    public void Proceed()
    {
        // Plays for every advance after the first statement, including the one that ends the
        // dialogue.
        if (inputHandler && _currentStatementIndex > 0)
            AudioManager.PlaySubmit();
        
        // Running past the last statement ends the dialogue; EndDialogue returns early if no
        // dialogue is marked as shown.
        if (_currentStatementIndex >= dialogueStatements.Count)
        {
            EndDialogue();
            return;
        }

        DialogueStatement statement = dialogueStatements[_currentStatementIndex];
        statement.audioEffect?.Play();
        statement.onStatementShown.Invoke();

        StartCoroutine(ShowStatement());
    }

    public void EndDialogue()
    {
        if (!isAnyDialogueCurrentlyShown)
            return;
        DialogueMenu.Close();
        // An index of -1 makes Update ignore continue input until the next ProceedFirst.
        _currentStatementIndex = -1;
        isAnyDialogueCurrentlyShown = false;
        EventCenter.Invoke(new DialogueEndedEvent(inputHandler == null));
        // Started before onDialogueFinished runs; input is handed back only after
        // releaseInputOnEndDelay, and only if autoOffInputHandling is set.
        StartCoroutine(ReleaseInputAfterDelay());
        if (inputHandler)
            ScenarioInputHandler.SilentReset();
        
        timeLastDialogueFinished = Time.time;
        onDialogueFinished.Invoke();
    }

    private IEnumerator ReleaseInputAfterDelay()
    {
        if (!inputHandler)
            yield break;
        
        if (releaseInputOnEndDelay > 0f)
            yield return new WaitForSeconds(releaseInputOnEndDelay);
        
        if (autoOffInputHandling)
            inputHandler.StopHandling();
    }

    private void Update()
    {
        if (!inputHandler)
            return;
        
        if (_currentStatementIndex < 0)
            return;
        
        // Speeds up on a fresh press, or on a held press once 0.4 s have passed since the start or
        // after the first statement. This keeps a press that is still held from starting the
        // dialogue from rushing its first line. The submit sound plays only when continue is not
        // being held.
        if (_isPrinting && !_isSpedUp)
            if (InputProvider.ContinueJustPressed()
                || InputProvider.ContinueHeld()
                && (timeDialogueStarted + 0.4f < Time.time || _currentStatementIndex > 0))
            {
                if (!InputProvider.ContinueHeld())
                    AudioManager.PlaySubmit();
                _isSpedUp = true;
            }
    }

    private IEnumerator ShowStatement()
    {
        DialogueStatement statement = dialogueStatements[_currentStatementIndex];
        string statementString = statement.text.GetLocalizedString();
        
        TMP_TextInfo textInfo = DialogueMenu.SetText(statementString);

        _typingSoundCounter = 0;
        yield return null;
        
        if (!monologueMode && SpeakingActor)
        {
            // True when the owner is to the right of the other actor. The speaker's name goes on
            // the left when that matches isOtherActor: if the other actor stands left and speaks,
            // the name goes left; if the owner speaks in that layout, it goes right.
            bool otherActorIsLeft = transform.position.x - OtherActor.transform.position.x > 0;
            if (otherActorIsLeft == statement.isOtherActor)
            {
                DialogueMenu.SetLeftSpeaker(SpeakingActor?.DisplayName);
                DialogueMenu.SetLeftSpeakerVisible();
            }
            else
            {
                DialogueMenu.SetRightSpeaker(SpeakingActor?.DisplayName);
                DialogueMenu.SetRightSpeakerVisible();
            }
        }
        
        _isPrinting = true;
        _isSpedUp = false;
        _DBG_Skipped = false;
        for (int i = 0; i < textInfo.characterCount; i++)
        {
            // While sped up, the counter lets one character through without a delay or sound, then
            // handles the next one normally, so characters are revealed in pairs.
            if (_isSpedUp && _charsSkippedWhenSpedUp < 1)
            {
                _charsSkippedWhenSpedUp++;
                DialogueMenu.RevealNextCharacter();
                continue;
            }

            _charsSkippedWhenSpedUp = 0;
            char character = textInfo.characterInfo[i].character;
            
            // Punctuation and spaces get no delay before them and appear right after the previous
            // character. Their pause comes after them, below.
            if (character != '.' && character != ',' && character != '?' && character != '—'
                && character != '!' && character != ' ' && character != '…'
                && character != '。' && character != '！' && character != '？' && character != '、'
                && !_DBG_Skipped)
                yield return StartCoroutine(DelayPrint(_isSpedUp ? SPED_UP_DELAY : subtitleDelays.characterDelay));

            DialogueMenu.RevealNextCharacter();
            PlayTypeSound(statement.isOtherActor);
            
            // Sped-up text skips all punctuation pauses.
            if (_isSpedUp) continue;

            if (character == '.')
            {
                // A dot next to another dot, as in a typed ellipsis, gets 0.6 of the comma delay
                // instead of the sentence delay. In English that is 0.12 × 0.6 = 0.072 s. Max and
                // Min keep the neighbour lookups inside the text.
                if (textInfo.characterInfo[Mathf.Max(0, i - 1)].character == '.'
                    || textInfo.characterInfo[Mathf.Min(textInfo.characterCount - 1, i + 1)].character == '.')
                {
                    if (!_DBG_Skipped)
                        yield return StartCoroutine(DelayPrint(_isSpedUp ? SPED_UP_DELAY : subtitleDelays.commaDelay * 0.6f));
                    // Refilling the counter after a pause delays the next typing sound by
                    // soundSpacing characters.
                    SetTypingSoundOnCooldown();
                    continue;
                }
            }

            if (character == '.' || character == '!' || character == '?' || character == '。' || character == '！' || character == '？')
            {
                if (!_DBG_Skipped)
                    yield return StartCoroutine(DelayPrint(_isSpedUp ? SPED_UP_DELAY : subtitleDelays.sentenceDelay));
                SetTypingSoundOnCooldown();
            }
            else if (character == ',' || character == '…' || character == '、' || character == '—')
            {
                if (!_DBG_Skipped)
                    yield return StartCoroutine(DelayPrint(_isSpedUp ? SPED_UP_DELAY : subtitleDelays.commaDelay));
                SetTypingSoundOnCooldown();
            }
        }
        _isPrinting = false;
        _isSpedUp = false;

        yield return new WaitForSeconds(_isSpedUp ? SPED_UP_DELAY : subtitleDelays.finalDelay);

        float heldTime = 0f;

        // In script-driven mode the index is advanced but Proceed is not called; an outside call
        // to Proceed shows the next statement.
        if (onlyProceedWithScript)
        {
            _currentStatementIndex++;
            yield break;
        }
        
        // No statement can be advanced before tillSkippableDelay seconds after the dialogue
        // started.
        while (timeDialogueStarted + tillSkippableDelay > Time.time)
            yield return null;
        
        // Without an input handler, the statement stays up for 1.4 s plus a per-character time; 50
        // characters in English give 1.4 + 0.02 × 50 = 2.4 s.
        if (!inputHandler)
            yield return new WaitForSeconds(subtitleDelays.autoShowDelayBase + subtitleDelays.autoShowDelayPerCharacter * textInfo.characterCount);
        else if (_currentStatementIndex + 1 < dialogueStatements.Count)
            while (!InputProvider.ContinueJustPressed() && !InputProvider.ContinueHeld())
                yield return null;
        else
            while (!InputProvider.ContinueJustPressed() && heldTime < (_isSpedUp ? 0.05f : 0.1f))
            {
                if (InputProvider.ContinueHeld())
                    heldTime += Time.deltaTime;
                yield return null;
            }
        
        _currentStatementIndex++;
        Proceed();
    }

    /// <summary>
    /// The first revealed character always sounds, because the counter starts at 0. In English the
    /// counter is then refilled to 4, so the next sound comes four characters later; zh and ja use
    /// 2, and sped-up text uses 12.
    /// </summary>
    private void PlayTypeSound(bool isOtherActor)
    {
        if (!PlayerPreferences.playTypingSounds)
            return;
        
        _typingSoundCounter--;
        if (_typingSoundCounter <= 0)
        {
            SetTypingSoundOnCooldown();
            // Other-actor lines use the player's typing sound when the other actor is the player.
            if (isOtherActor)
            {
                if (otherActorIsPlayer)
                    _playerTypeSound.Play();
                else
                    OtherActor?.TypingSound?.Play();
            }
            else
                OwnerActor?.TypingSound?.Play();
        }
    }

    private void SetTypingSoundOnCooldown() => _typingSoundCounter = _isSpedUp ? 12 : subtitleDelays.soundSpacing;

    /// <summary>
    /// Waits of 0.011 s or less return at once. Longer waits add up Time.deltaTime frame by frame,
    /// so each one lasts at least one frame and ends on a frame boundary.
    /// </summary>
    private IEnumerator DelayPrint(float time)
    {
        if (time <= SPED_UP_DELAY + 0.001f)
            yield break;
        
        float timer = 0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            yield return null;
        }
    }
    
    /// <summary>
    /// Each value is read from the currently selected locale on every access. Chinese and Japanese
    /// get slower typing, longer pauses and more frequent typing sounds.
    /// </summary>
    private class SubtitleDelays
    {
        public float characterDelay => LocalizationSettings.SelectedLocale.Identifier.Code is "zh" or "ja" ? 0.04f : 0.024f;
        public float sentenceDelay => LocalizationSettings.SelectedLocale.Identifier.Code is "zh" or "ja" ? 0.28f : 0.2f;
        public float commaDelay => LocalizationSettings.SelectedLocale.Identifier.Code is "zh" or "ja" ? 0.16f : 0.12f;
    
        public float finalDelay => 0.08f;
        
        public float autoShowDelayPerCharacter => LocalizationSettings.SelectedLocale.Identifier.Code is "zh" or "ja" ? 0.03f : 0.02f;
        public float autoShowDelayBase => 1.4f;
        public int soundSpacing => LocalizationSettings.SelectedLocale.Identifier.Code is "zh" or "ja" ? 2 : 4;
    }
}

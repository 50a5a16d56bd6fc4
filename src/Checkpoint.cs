/*
 * Lets the player save progress at a checkpoint, in two modes. A mini checkpoint saves silently on
 * entry, recording the scene, the spawn position and the facing. A full checkpoint shows and hides
 * an interaction prompt as the player comes and goes. On interaction, a full checkpoint records
 * the scene as the latest checkpoint, adds it to the visited list and opens a menu; cancelling
 * that menu ends the interaction. On Start, a full checkpoint in an already visited scene invokes
 * onLoadedAsActive.
 */
using Zalvavia.Input;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UltEvents;
using UnityEngine.Localization;

public class Checkpoint : Interactable
{
    [SerializeField]
    bool faceRight = true;

    [SerializeField]
    bool miniCheckpoint;


    [SerializeField]
    UnityEngine.Collider2D activeInteractTrigger;

    public override string PromptText => promptText.GetLocalizedString();

    [SerializeField]
    UltEvent onLoadedAsActive;

    [SerializeField]
    LocalizedString promptText;

    public bool MiniCheckpoint => miniCheckpoint;

    /// <summary>
    /// Visited state is keyed by scene id, so it is tracked per scene, not per checkpoint object.
    /// </summary>
    public static bool IsCPVisited(string sceneId) => PlayerProfile.Current.visitedCheckpoints.Exists(x => x == sceneId);

    public override void OnPlayerEntered()
    {
        if(miniCheckpoint)
        {
            // Entering during a level transition saves nothing.
            if (LevelManager.IsTransitioning)
                return;

            PlayerProfile.Current.sceneOfLatestCheckpoint = LevelManager.ActiveSceneID;
            PlayerProfile.Current.miniCheckpointActive = true;
            PlayerProfile.Current.miniCheckpointSpawnX = transform.position.x;
            PlayerProfile.Current.miniCheckpointSpawnY = transform.position.y;
            PlayerProfile.Current.miniCheckpointFaceRight = faceRight;
            SaveSystem.SavePlayerProfile();
            return;
        }

        // While a trial is running, full checkpoints neither show nor hide the prompt.
        if (TrialGroup.CurrentRunning)
            return;

        EventCenter.Invoke(new InteractableInRangeEvent(this));
    }

    public override void OnPlayerExited()
    {
        if (miniCheckpoint)
            return;

        if (TrialGroup.CurrentRunning)
            return;

        EventCenter.Invoke(new InteractableOutOfRangeEvent(this));
    }

    public void Save()
    {
        PlayerProfile.Current.sceneOfLatestCheckpoint = LevelManager.ActiveSceneID;
        // Clears the mini checkpoint flag that OnPlayerEntered may have set.
        PlayerProfile.Current.miniCheckpointActive = false;

        if (!IsCPVisited(LevelManager.ActiveSceneID) && !EntryExistsInProfile)
            PlayerProfile.Current.visitedCheckpoints.Add(LevelManager.ActiveSceneID);

        SaveSystem.SavePlayerProfile();
    }

    protected override void OnInteracted()
    {
        Save();
        EventCenter.Invoke(new MenuInteractionSubmitEvent<Checkpoint>(this));
        // The cancel listener is added for each interaction and removed in OnInteractionEnded, so
        // it does not pile up across uses.
        EventCenter.AddListener<MenuInteractionCancelEvent<Checkpoint>>(OnInteractionCancel);
    }

    void OnInteractionCancel(MenuInteractionCancelEvent<Checkpoint> e)
    {
        EndInteraction();
    }
    protected override void OnInteractionEnded()
    {
        EventCenter.RemoveListener<MenuInteractionCancelEvent<Checkpoint>>(OnInteractionCancel);
        EventCenter.Invoke(new InteractionStoppedEvent<Checkpoint>(this));
    }

    void Start()
	{
        if (miniCheckpoint)
            return;

        if (!IsCPVisited(LevelManager.ActiveSceneID))
            return;
        

        // Returns outside play mode, so nothing is added to the profile or saved.
        if (!Application.isPlaying)
            return;

        if (!EntryExistsInProfile)
        {
            PlayerProfile.Current.visitedCheckpoints.Add(LevelManager.ActiveSceneID);
            SaveSystem.SavePlayerProfile();
        }
        onLoadedAsActive.Invoke();
    }

    bool EntryExistsInProfile => PlayerProfile.Current.visitedCheckpoints.Exists(x => x == LevelManager.ActiveSceneID);
}

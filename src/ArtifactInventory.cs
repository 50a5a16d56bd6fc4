/*
 * Gathers the active child `Artifact` components and indexes them by GameObject name and by
 * concrete type. Keeps `PlayerProfile.Current.artifacts` in step with them. `Awake` builds the
 * list and seeds profile entries for unsaved artifacts. `Start` restores collected and equipped
 * state from the profile. The two event handlers apply collection and equip changes and write them
 * back. Collecting the first rune shows a tutorial once, deferred until any current interaction
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArtifactInventory : Singleton<ArtifactInventory>
{
    /// <summary>
    /// Kept in child order; the ID lookups and event handlers search it linearly by name.
    /// </summary>
    private readonly List<Artifact> _artifacts = new List<Artifact>();
    /// <summary>
    /// Keyed by concrete class, so `IsActive&lt;T&gt;` and `GetCollectedCount` see one artifact per
    /// subclass.
    /// </summary>
    private readonly Dictionary<Type, Artifact> _artifactLookup = new Dictionary<Type, Artifact>();

    [SerializeField] private Tutorial firstRuneTutorial;

    public static List<Artifact> Artifacts => Instance._artifacts;
    public static Dictionary<Type, Artifact> ArtifactLookup => Instance._artifactLookup;

    /// <summary>
    /// Both return null when the ID is unknown, after `GetArtifactByID` logs the error.
    /// </summary>
    public static Sprite GetIconForID(string id) => GetArtifactByID(id)?.Icon;
    public static string GetDisplayNameForID(string id) => GetArtifactByID(id)?.DisplayName;
    
    public static Artifact GetArtifactByID(string id)
    {
        var found = Artifacts.Find(x => x.name == id);
        if (!found)
            Debug.LogError($"Artifact named {id} doesn't exist!");
        return found;
    }
    public static bool IsActive<T>() where T : Artifact
    {
        // `TryGetValue` leaves `look` null for an unknown type, so the method returns false
        // instead of throwing.
        ArtifactLookup.TryGetValue(typeof(T), out var look);
        return look && look.Equipped;
    }


    public static int GetCollectedCount()
    {
        var count = 0;
        
        // Counts over the type lookup, so each artifact class counts once.
        foreach (var obj in ArtifactLookup)
        {
            if (obj.Value.Collected)
                count++;
        }
        
        return count;
    }
    
    /// <summary>
    /// Compares against a fixed 25, not against the number of artifacts found.
    /// </summary>
    public static bool AreAllCollected() => GetCollectedCount() >= 25;

    private void Awake()
    {
        _artifacts.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            // Inactive children are skipped entirely; their saved profile entries later log "Not
            // Found" in `Start`.
            if (child.gameObject.activeSelf)
            {
                var artifact = child.GetComponent<Artifact>();
                if (artifact)
                {
                    _artifacts.Add(artifact);
                    // `Dictionary.Add` throws if two active children share a class, so each
                    // `Artifact` subclass may appear only once.
                    _artifactLookup.Add(artifact.GetType(), artifact);
                    
                    // New profile entries take the artifact's own `Equipped` and `Collected`
                    // values and slot -1; existing entries are left untouched.
                    if (!PlayerProfile.Current.artifacts.ContainsKey(artifact.gameObject.name))
                        PlayerProfile.Current.artifacts.Add(artifact.gameObject.name, new ItemSavableData(artifact.Equipped, artifact.Collected, false, -1));
                }
            }
        }
        EventCenter.AddListener<RuneCollectedEvent>(OnArtifactCollected);
        EventCenter.AddListener<RuneSetEquippedEvent>(OnArtifactSetEquipped);
    }

    /// <summary>
    /// Runs after `Awake`, so the list is built and missing entries are seeded before saved state
    /// is applied.
    /// </summary>
    private void Start()
    {
        foreach (var loaded in PlayerProfile.Current.artifacts)
        {
            var artifact = _artifacts.Find(x => x.gameObject.name == loaded.Key);
            if (!artifact)
            {
                Debug.Log($"Not Found Artifact: {loaded.Key}");
                continue;
            }
            // Only collected entries are applied; uncollected ones keep the artifact's defaults.
            if (loaded.Value.Collected)
            {
                artifact.InitAsCollected();
                artifact.SetEquipped(loaded.Value.Equipped);
            }
        }
    }

    private void OnArtifactCollected(RuneCollectedEvent e)
    {
        var selected = Artifacts.Find(x => x.gameObject.name == e.id);
        if (!selected)
        {
            Debug.LogError($"Tried to collect Artifact named \"{e.id}\" but it's not found under Player/Artifacts object!");
            return;
        }
        
        // A repeat collection returns early, so it neither overwrites the saved entry nor reaches
        // the tutorial.
        if (selected.Collected)
            return;

        selected.InitAsCollected();
        PlayerProfile.Current.artifacts[selected.gameObject.name] = new ItemSavableData(false, true, true, -1);

        if (PlayerProfile.Current.shownRuneTut)
            return;
        
        // A collected count of exactly 1 in the profile means this rune is the first.
        if (PlayerProfile.Current.artifacts.Count(x => x.Value.Collected) == 1 && firstRuneTutorial)
        {
            // During an interaction, the tutorial waits for `onInteractionEnded` instead of
            // showing at once.
            if (Interactor.CurrentlyInteractingWith && Interactor.CurrentlyInteractingWith.Interacting)
            {
                Interactor.CurrentlyInteractingWith.onInteractionEnded += OnCanShowFirstRuneTutorial;
                return;
            }

            OnCanShowFirstRuneTutorial();
        }
    }

    private void OnCanShowFirstRuneTutorial()
    {
        // Unsubscribing keeps the handler from firing again at the end of later interactions.
        if (Interactor.CurrentlyInteractingWith)
            Interactor.CurrentlyInteractingWith.onInteractionEnded -= OnCanShowFirstRuneTutorial;
        
        // Checked again because the flag may have been set between deferring and this call.
        if (PlayerProfile.Current.shownRuneTut)
            return;
        
        firstRuneTutorial.Show();
        PlayerProfile.Current.shownRuneTut = true;
        SaveSystem.SavePlayerProfile();
    }

    private void OnArtifactSetEquipped(RuneSetEquippedEvent e)
    {
        var selected = Artifacts.Find(x => x.gameObject.name == e.id);
        if (!selected)
        {
            Debug.LogError($"Tried to equip/unequip Artifact named \"{e.id}\" but it's not found under Player/Artifacts object!");
            return;
        }
        
        selected.SetEquipped(e.Equipped);
        // The equip state and slot come from the event, and the profile is saved immediately.
        PlayerProfile.Current.artifacts[selected.gameObject.name] = new ItemSavableData(e.Equipped, true, false, e.Slot);
        SaveSystem.SavePlayerProfile();
    }
}

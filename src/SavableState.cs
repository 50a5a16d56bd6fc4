using System;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Keeps one object's interacted state in the current player profile, either under a (scene,
/// numeric ID) key or as world flags, and fires onLoaded0 or onLoaded1 on Awake to match what was
/// saved.
/// </summary>
public sealed class SavableState : MonoBehaviour {
    private static int _lastID;
    private static Dictionary<int, int> _savedIDsAndStates;
    [SerializeField] [ReadOnly] private int persistentID = -1;
    // Profile string ID determines whether or not to use the normal paradigm of checking for a given ID
    // or whether or not this does a bool check to see if a specific flag is raised
    [SerializeField] private bool useProfileStringID;
    [SerializeField] [FormerlySerializedAs("useNameProfileStringID")]
    private bool useNameAsStringID;

    [SerializeField] private string stringID;

    [SerializeField] private List<string> extraStringIDs;

    // appends the active scene id to the end of the profile string id
    // as to prevent duplicate ids
    [SerializeField] private bool appendSceneName;

    [SerializeField] private bool useConstantID;
    [SerializeField] private int constantID;
    [SerializeField] [ReadOnly] private int state;
    [SerializeField] private UltEvent onLoaded0;
    [SerializeField] private UltEvent onLoaded1;
    
    // profile data tuple
    private Tuple<string, int> _tuple;

    private int NumericID => useConstantID ? constantID : persistentID;


    /// <summary>
    /// With appendSceneName on, the flag name is prefixed by the scene ID, so the same object name
    /// in two scenes gives two separate flags.
    /// </summary>
    private string StringID {
        get {
            var tmpStringID = useNameAsStringID ? name : stringID;
            if (appendSceneName)
                tmpStringID = $"{LevelManager.ActiveSceneID}.{tmpStringID}";
            return tmpStringID;
        }
    }

    /// <summary>
    /// In flag mode the state is 1 only when the main flag and every extra flag are raised;
    /// otherwise it is the saved value under the scene and numeric ID key.
    /// </summary>
    public int State => useProfileStringID ? WorldFlagState : Saved[IDTuple];

    private int WorldFlagState => PlayerProfile.HasWorldFlag(StringID) &&
                                  extraStringIDs.TrueForAll(PlayerProfile.HasWorldFlag) ? 1 : 0;

    // sets the tuple up for saving or retrieving data (if it is has not been created yet)
    private Tuple<string, int> IDTuple => _tuple ?? (_tuple = new Tuple<string, int>(LevelManager.ActiveSceneID, NumericID));

    private Dictionary<Tuple<string, int>, int> Saved => PlayerProfile.Current?.worldObjectsInteracted;

    public void SetAndSaveState(int newState) {
        if (state == newState)
            return;

        state = newState;

        // State 1 is written to the profile; any other value removes the entry, so only 0 and 1
        // survive a reload.
        if (newState == 1) { // we want to save the player tag if they've interacted with it.
            // the tag will remain forever in this save file
            if (useProfileStringID)
                PlayerProfile.AddWorldFlag(StringID);
            else if (!Saved.TryAdd(IDTuple, 1))
                Saved[IDTuple] = 1;

            SaveSystem.SavePlayerProfile();
        } else {
            if (useProfileStringID)
                PlayerProfile.RemoveWorldFlag(StringID);
            else
                Saved.Remove(IDTuple);

            SaveSystem.SavePlayerProfile();
        }
    }

    private void Awake() {
        if (!Application.isPlaying)
            return;
        
        // create a default save for debugging?
        if (Saved == null)
            SaveSystem.DBG_InitProfileForLevelStartup();

        // do not use profile string ID for this object
        if (!useProfileStringID) {
            // Seeds a 0 entry so the Saved[IDTuple] read in State cannot miss the key on a first
            // visit.
            Saved.TryAdd(IDTuple, 0);
            state = State;
            switch (state) {
                case 0:
                    onLoaded0.Invoke();
                    break;
                case 1:
                    onLoaded1.Invoke();
                    break;
            }
        } else {
            state = WorldFlagState;
            if (state == 1)
                onLoaded1.Invoke();
            else
                onLoaded0.Invoke();
        }
    }
}

/*
 * Stores an integer state under id in the current player profile's map icon table, adding or
 * overwriting the entry, and saves the profile at once.
 */
using Zalvavia.Input;
using UnityEngine;

public class LinkToMapIcon : MonoBehaviour {
    public string id;

    public void SetState(int newState) {
        PlayerProfile.Current.mapIconPositions.TryAdd(id, newState);
        PlayerProfile.Current.mapIconPositions[id] = newState;
        SaveSystem.SavePlayerProfile();
    }
}

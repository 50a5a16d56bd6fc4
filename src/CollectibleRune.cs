/*
 * Rune pickup: it shows an optional hint with the rune's icon and name looked up by ID, then
 * raises a rune-collected event.
 */
using UnityEngine;

public class CollectibleRune : MonoBehaviour
{
    [SerializeField] string artifactID;
    [SerializeField] Hint collectHint;
    [SerializeField] Tutorial collectTutorial;

    public void Collect()
    {
        if (collectHint)
        {
            collectHint.ItemIcon = ArtifactInventory.GetIconForID(artifactID);
            collectHint.text2override = ArtifactInventory.GetDisplayNameForID(artifactID);
            HintPresenter.ShowHint(collectHint);
        }
        
        EventCenter.Invoke(new RuneCollectedEvent(artifactID));
    }

    /// <summary>
    /// Saves and raises the event without changing any profile field here.
    /// </summary>
    public static void CollectGlobal(string id)
    {
        SaveSystem.SavePlayerProfile();
        
        EventCenter.Invoke(new RuneCollectedEvent(id));
        HintPresenter.ShowItemCollected(RewardKind.Rune, id);
    }

    /// <summary>
    /// In the editor, the object name is kept as RuneCollect_ followed by the artifact ID.
    /// </summary>
    void OnValidate()
    {
        string expectedName = $"RuneCollect_{artifactID}";
        if (name != expectedName)
        {
            name = expectedName; 
        }
    }
}

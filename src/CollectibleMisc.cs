/*
 * Pickup that records a world flag in the profile, saves, raises an important-item event and can
 * show a tutorial. The popup delay is set before collection.
 */
using UnityEngine;

public class CollectibleMisc : MonoBehaviour
{
    [SerializeField] float showDelay = 0.1f;
    
    [SerializeField] string worldFlag;
    [SerializeField] Tutorial collectTutorial;

    public static void CollectGlobal(string id)
    {
        PlayerProfile.AddWorldFlag(id);
        SaveSystem.SavePlayerProfile();
        EventCenter.Invoke(new ImportantItemCollectedEvent(id));
    }

    public void Collect()
    {
        CollectItemPresenterUI.ShowDelay = showDelay;
        CollectGlobal(worldFlag);
        if (collectTutorial)
        {
            TutorialPresenter.Show(collectTutorial);
        }
    }

    /// <summary>
    /// In the editor, the object name is kept in step with the flag as MiscCollect_ followed by the
    /// flag.
    /// </summary>
    void OnValidate()
    {
        string expectedName = $"MiscCollect_{worldFlag}";
        if (name != expectedName)
        {
            name = expectedName; 
        }
    }
}

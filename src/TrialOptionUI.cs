/*
 * A menu button for a trial entry that toggles lock and completion icons. Its ID is its sibling
 * index, so reordering siblings changes the IDs.
 */
using UnityEngine.UI;

public class TrialOptionUI : MenuButton
{
    [UnityEngine.SerializeField] private Image lockIcon;
    [UnityEngine.SerializeField] private Image completedIcon;

    public int ID => transform.GetSiblingIndex();
    
    public void SetCompleteStatus(bool complete)
    {
        completedIcon.enabled = complete;
    }
    
    public void SetLockedStatus(bool locked)
    {
        lockIcon.enabled = locked;
    }
}

/*
 * Opens a 0.2 second window of overlap detection on `hitArea` each time `Trigger` is called while
 * equipped.
 */
using System.Collections;
using Combat;
using UnityEngine;

public class ArtifactDashDamage : Artifact
{

    [SerializeField] private AreaOfEffect hitArea;
    
    protected override void OnDeactivate()
    {
        hitArea.EndOverlapDetection();
        StopAllCoroutines();
    }

    IEnumerator Timer()
    {
        hitArea.BeginOverlapDetection();
        yield return new WaitForSeconds(0.2f);
        hitArea.EndOverlapDetection();
    }

    public void Trigger()
    {
        if (!Equipped)
            return;
        
        // Ending detection and stopping the old timer first means a new call restarts the window
        // instead of stacking two timers.
        hitArea.EndOverlapDetection();
        StopAllCoroutines();
        StartCoroutine(Timer());
    }
}

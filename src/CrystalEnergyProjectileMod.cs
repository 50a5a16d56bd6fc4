/*
 * On touching a collider with the configured blocker tag, saves state 1 on the SavableState of
 * that collider's parent, deactivates the parent, then fires onHitBlocker.
 */
using Sirenix.OdinInspector;
using UltEvents;
using UnityEngine;

public class CrystalEnergyProjectileMod : MonoBehaviour
{
    [SerializeField] [TagSelector] private string blockerTag;
    [SerializeField] private UltEvent onHitBlocker;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(blockerTag))
        {
            other.transform.parent.GetComponent<SavableState>().SetAndSaveState(1);

            other.transform.parent.gameObject.SetActive(false);

            onHitBlocker.Invoke();
        }
    }
}

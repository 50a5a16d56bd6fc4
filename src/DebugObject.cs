/*
 * Registers the GameObject with ZalvaviaDebug on Start, then keeps it visible only while debug
 * mode is on.
 */
using UnityEngine;

public class DebugObject : MonoBehaviour
{
    public virtual void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    protected virtual void Start()
    {
        ZalvaviaDebug.RegisterDebugObject(this);
        if (ZalvaviaDebug.DebugMode)
        {
            // Calls SetActive(true) only when inactive, but the else branch always calls
            // SetActive(false).
            if (!gameObject.activeSelf)
                SetActive(true);
        }
        else
        {
            SetActive(false);
        }
    }
}

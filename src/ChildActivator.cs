/*
 * In play mode, activates each direct child when enabled and deactivates them when disabled, each
 * step switched by its own flag.
 */
using UnityEngine;

public class ChildActivator : MonoBehaviour
{
    [SerializeField]
    private bool beginOnEnable = true, revertOnDisable = true;

    void OnEnable()
    {
        if (!Application.isPlaying)
            return;

        if (!beginOnEnable)
            return;

        // Only direct children are touched; deeper descendants keep their own active flag.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;

        if (!revertOnDisable)
            return;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}

using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Destroys the component's whole GameObject; a component already destroyed is skipped.
    /// </summary>
    public static void Destroy(MonoBehaviour behaviour)
    {
        if (behaviour)
        {
            Object.Destroy(behaviour.gameObject);
        }
    }
}

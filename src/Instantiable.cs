/*
 * Lets events or other code spawn a copy of this GameObject, either at a world position with no
 * rotation or as a child of a parent, keeping the copy's local transform values.
 */
using UnityEngine;

public class Instantiable : MonoBehaviour {
    public GameObject Instantiate(Vector2 position) {
        return Instantiate(gameObject, position, Quaternion.identity);
    }

    public GameObject Instantiate(Vector3 position) {
        return Instantiate(gameObject, position, Quaternion.identity);
    }

    public GameObject InstantiateAtParent(Transform parent) {
        return Instantiate(gameObject, parent, false);
    }
}

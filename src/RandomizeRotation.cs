/*
 * Gives the object one of four right-angle facings at random on each enable.
 */
using UnityEngine;

public class RandomizeRotation : MonoBehaviour
{
    private void OnEnable()
    {
        // The range is 0 to 3. Case 0 keeps the current rotation.
        switch (Random.Range(0, 4))
        {
            case 1: transform.up = Vector2.right; break;
            case 2: transform.up = Vector2.down; break;
            case 3: transform.up = Vector2.left; break;
        }
    }
}

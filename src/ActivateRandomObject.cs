/*
 * Turns on one random object from the list, either when enabled or whenever Do is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateRandomObject : MonoBehaviour
{
    [SerializeField]
    bool doOnEnable, dontRepeat;
    [SerializeField]
    List<GameObject> objects;
    int _lastID = -1;

    private void OnEnable()
    {
        if (doOnEnable)
            Do();
    }

    public void Do()
    {
        int id = 0;

        // Picks again while the index equals the last pick; with a single object the loop exits at
        // once.
        do
            id = Random.Range(0, objects.Count);
        while (_lastID == id && objects.Count > 1);

        _lastID = id;
        objects[id].SetActive(true);
    }

}

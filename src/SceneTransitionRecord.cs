/*
 * Pairs two scene references with one entrance name each, creatable as an asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SceneTransitionRecord")]
public class SceneTransitionRecord : ScriptableObject
{
    public SceneReference sceneA;
    public SceneReference sceneB;
    public string entranceA;
    public string entranceB;
}

/*
 * Serializable record of two scene strings and two entrance strings, each exposed through a plain
 * get/set property over its serialized field.
 */
using UnityEngine;

[System.Serializable]
public class SceneTransitionData 
{
    [SerializeField]
    private string sceneA;

    [SerializeField]
    private string sceneB;

    [SerializeField]
    private string entranceA;

    [SerializeField]
    private string entranceB;

    public string SceneA { get => sceneA; set => sceneA = value; }
    public string SceneB { get => sceneB; set => sceneB = value; }
    public string EntranceA { get => entranceA; set => entranceA = value; }
    public string EntranceB { get => entranceB; set => entranceB = value; }
}

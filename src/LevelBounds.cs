/*
 * Declares an empty component that runs in both edit and play mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


[ExecuteAlways]
public class LevelBounds : MonoBehaviour {}

/*
 * On Start, sets the Animator float cycleOffset to a random value from the range, which defaults
 * to 0 to 1.
 */
using UnityEngine;

public class AnimatorCycleOffsetRandomizer : MonoBehaviour
{
    [Header("Animator parameter must be called cycleOffset")]
    [SerializeField]
    [MinMaxRange(0f,1f)]
    MinMaxRange offsetRange = new MinMaxRange(0f, 1f); 
    void Start() => GetComponent<Animator>().SetFloat("cycleOffset", offsetRange.GetRandomValue());
}

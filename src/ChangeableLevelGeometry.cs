/*
 * Raises LevelGeometryChangedEvent on EventCenter each time Changed is called; it holds no state.
 */
using UnityEngine;

public class ChangeableLevelGeometry : MonoBehaviour
{
    public void Changed()
    {
        EventCenter.Invoke<LevelGeometryChangedEvent>();
    }
}

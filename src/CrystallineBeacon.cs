using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class CrystallineBeacon : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

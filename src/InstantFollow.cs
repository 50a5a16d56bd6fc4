/*
 * Moves this object onto a target each time the chosen Unity callback fires, in play mode or, when
 * executeInEditMode is set, also in the editor. Do places the object either directly on the target
 * or by scaling the target's displacement from this object's Awake position. It then applies the Z
 * override, the offset and optional integer snapping. Each callback checks updateMethod, so only
 * the selected one drives the movement.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteAlways]
public class InstantFollow : MonoBehaviour
{
    enum UpdateMethod { Update, LateUpdate, OnWillRenderObject, OnBeginCameraRendering}

    [SerializeField] bool overrideZ = false;
    [SerializeField] float z = 0;
    [SerializeField] Transform target = null;
    [SerializeField] Vector3 offset = new Vector3();
    [SerializeField] bool executeInEditMode;
    [SerializeField] bool snapToOneUnit = false;
    [SerializeField] UpdateMethod updateMethod = UpdateMethod.Update;
    [SerializeField] bool initialOffsetStays;
    [SerializeField] float multiplier = 1;

    Vector3 _originalPos;

    void Do()
    {
        if (!Application.isPlaying && !executeInEditMode)
            return;

        if (!target) return;
        // Example: with a start of (0,0,0), a target at (10,4,0) and a multiplier of 0.5, initDiff
        // is (5,2,0). The multiplier only has an effect when initialOffsetStays is on.
        var initDiff = (target.position - _originalPos) * multiplier;
        var newPos = initialOffsetStays ? _originalPos + initDiff : target.position;
        // Z is replaced before the offset is added, so offset.z still shifts the result.
        if (overrideZ)
            newPos.z = z;
        newPos += offset;

        if (snapToOneUnit)
        {
            newPos = new Vector3(Mathf.RoundToInt(newPos.x), Mathf.RoundToInt(newPos.y), newPos.z);
        }
        transform.position = newPos;
    }

    void Awake()
    {
        _originalPos = transform.position;
    }


    private void OnEnable()
    {
        RenderPipelineManager.beginCameraRendering += OnBeginCameraRendering;
    }
    private void OnDisable()
    {
        RenderPipelineManager.beginCameraRendering -= OnBeginCameraRendering;
    }
    private void OnBeginCameraRendering(ScriptableRenderContext ctx, Camera cam)
    {
        //fixes camera jitter issue
        if (updateMethod == UpdateMethod.OnBeginCameraRendering && cam == ScreenUtility.MainCamera)
            Do();
    }

    void LateUpdate()
    {
        if (updateMethod == UpdateMethod.LateUpdate)
            Do();
    }

    private void Update()
    {
        if (updateMethod == UpdateMethod.Update)
            Do();
    }

    private void OnWillRenderObject()
    {
        //fixes camera jitter issue
        if (updateMethod == UpdateMethod.OnWillRenderObject)
             Do();
    }
}

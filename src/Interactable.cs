/*
 * Base for things the player can use. Interact can move a virtual camera and raise its priority,
 * then sets the interacting flag, fires onInteractionBegan and calls the subclass's OnInteracted.
 * EndInteraction, reached from subclasses or through Interrupt, is the only path that clears the
 * flag. It fires the end event, runs the subclass hook and then releases the camera. The camera
 * target comes from positionMode and changes only its x.
 */
using System;
using Zalvavia;
using Cinemachine;
using UltEvents;
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    [SerializeField] private Transform uiPosTransform;
    [SerializeField] protected Transform cam;
    [SerializeField] protected CameraPositionMode positionMode;
    [SerializeField] private bool groundedOnly = true;
    [SerializeField] protected bool setCam = true;
    
    public UltEvent onInteractionBegan;
    public UltEvent onInteractionEnded;

    protected bool _interacting;
    protected CinemachineVirtualCameraBase _vcam;
    
    public abstract string PromptText { get; }
    /// <summary>
    /// Prompts sit on this object when no UI anchor is set.
    /// </summary>
    public Transform UIPosTransform => !uiPosTransform ? transform : uiPosTransform;
    public bool GroundedOnly => groundedOnly;

    public abstract void OnPlayerEntered();
    public abstract void OnPlayerExited();
    protected abstract void OnInteracted();
    protected abstract void OnInteractionEnded();

    /// <summary>
    /// Fetched once from cam and reused afterwards, so cam must hold a
    /// CinemachineVirtualCameraBase.
    /// </summary>
    protected CinemachineVirtualCameraBase Vcam => _vcam ??= cam.GetComponent<CinemachineVirtualCameraBase>();
    
    public bool Interacting => _interacting;

    public virtual bool CanInteract => true;

    public virtual void Interact()
    {
        // Without setCam or a cam, the interaction goes ahead with no camera change.
        if (setCam && cam)
        {
            cam.position = GetInteractionCameraTargetPos();
            // Priority 50 is set here and in FocusCam; EndInteraction and UnfocusCam set it back
            // to 0.
            Vcam.Priority = 50;
        }

        _interacting = true;
        onInteractionBegan.Invoke();
        OnInteracted();
    }

    public Vector3 GetInteractionCameraTargetPos()
    {
        switch (positionMode)
        {
            case CameraPositionMode.BetweenPlayerAndThis:
                // Only x changes. With this object at x 100 and the player at x 40, the result is
                // 70, and RightOfBetween gives 150.
                return cam.position.WithX((transform.position.x + LevelManager.Player.Position.x)/2);
            
            case CameraPositionMode.RightOfBetween:
                return cam.position.WithX((transform.position.x + LevelManager.Player.Position.x)/2 + 80);
            
            case CameraPositionMode.CenterOfThis:
                return cam.position.WithX(transform.position.x);
            
            case CameraPositionMode.RightOfThis:
                return cam.position.WithX(transform.position.x + 80);
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    
    protected void EndInteraction()
    {
        // Guards against a second end, so the events and the camera reset run once per
        // interaction.
        if (!_interacting) return;
        _interacting = false;

        onInteractionEnded.Invoke();
        OnInteractionEnded();
        
        // The camera is released only after the subclass hook has run.
        if (setCam && cam) Vcam.Priority = 0;
    }

    public void Interrupt()
    {
        EndInteraction();
    }

    public void FocusCam()
    {
        // Uses the same placement as GetInteractionCameraTargetPos, but applies it even when
        // setCam is off.
        switch (positionMode)
        {
            case CameraPositionMode.BetweenPlayerAndThis:
                cam.position = cam.position.WithX((transform.position.x + LevelManager.Player.Position.x)/2);
                break;
            
            case CameraPositionMode.RightOfBetween:
                cam.position = cam.position.WithX((transform.position.x + LevelManager.Player.Position.x)/2 + 80);
                break;
            
            case CameraPositionMode.CenterOfThis:
                cam.position = cam.position.WithX(transform.position.x);
                break;
            
            case CameraPositionMode.RightOfThis:
                cam.position = cam.position.WithX(transform.position.x + 80);
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        Vcam.Priority = 50;
    }

    public void UnfocusCam()
    {
        Vcam.Priority = 0;
    }

    protected enum CameraPositionMode
    {
        BetweenPlayerAndThis,
        RightOfBetween,
        CenterOfThis,
        RightOfThis
    }
}

/*
 * Holds the settings of one tutorial step as an asset exposed through read-only properties. These
 * include text lines (plain or localized), up to two input axes each tied to a line index,
 * masking, camera offset, delay, shade alpha, rules for proceeding, pause, input and slow-motion
 * switches, and an optional video. Show hands the asset to TutorialPresenter.
 */
using System.Collections.Generic;
using Combat;
using Zalvavia.Input;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Video;
using UnityEngine.Localization;
using Zalvavia;
using TMPro;

[CreateAssetMenu(fileName = "NewTutorial", menuName = "Tutorial")]
public class Tutorial : ScriptableObject
{
    [SerializeField]
    private List<string> lines;
    [SerializeField]
    private List<LocalizedString> localizedLines;

    [SerializeField]
    private VirtualAxis axis1;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name load into this renamed field,
    /// so existing assets keep their values.
    /// </summary>
    [FormerlySerializedAs("axis1Line")]
    [SerializeField]
    private int axis1PrecedingLine = 0;

    [SerializeField]
    private VirtualAxis axis2;

    [FormerlySerializedAs("axis2Line")]
    [SerializeField]
    private int axis2PrecedingLine = 0;
    
    [SerializeField]
    private TutorialMaskingType masking;
    
    [SerializeField]
    private Vector2 camOffset;

    [SerializeField]
    private float delayBeforeShow = -1;

    [SerializeField]
    private float shadeAlpha = 0.75f;

    [SerializeField]
    private bool canProceedWithSubmitActions = true;

    [SerializeField]
    private bool canProceedWithSpecifiedAxis = true;

    [SerializeField]
    private bool doPause = true;
    
    [SerializeField]
    private bool takeInput = true;

    [SerializeField]
    private bool slowMotionIntoPause;
    
    [SerializeField]
    private bool slowMotionAfterTutorial;
    
    [SerializeField]
    private VideoClip video;

    /// <summary>
    /// Private, so other classes cannot create a Tutorial with new.
    /// </summary>
    private Tutorial()
    {
    }
    
    /// <summary>
    /// The lists are returned by reference, so callers share the asset's own lists and any change
    /// they make alters the asset's data.
    /// </summary>
    public List<string> Lines => lines;
    public List<LocalizedString> LocalizedLines => localizedLines;
    
    public VirtualAxis Axis1 => axis1;
    public VirtualAxis Axis2 => axis2;

    public bool DoPause => doPause;
    public bool TakeInput => takeInput;
    
    public bool SlowMotionIntoPause => slowMotionIntoPause;
    public bool SlowMotionAfterTutorial => slowMotionAfterTutorial;
    
    public TutorialMaskingType Masking => masking;

    public int Axis1Line => axis1PrecedingLine;
    public int Axis2Line => axis2PrecedingLine;

    public Vector2 CamOffset => camOffset;

    public float DelayBeforeShow => delayBeforeShow;

    public bool CanProceedWithSpecifiedAxis => canProceedWithSpecifiedAxis;
    public bool CanProceedWithSubmitActions => canProceedWithSubmitActions;

    public float ShadeAlpha => shadeAlpha;
    public VideoClip Video => video;

    public void Show() => TutorialPresenter.Show(this);
}

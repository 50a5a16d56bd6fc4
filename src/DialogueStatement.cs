/*
 * Serializable data for one line of dialogue: which actor speaks, localized text, an optional
 * event and an audio effect.
 */
using Audio;
using JetBrains.Annotations;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;


[System.Serializable]
public class DialogueStatement
{
    /// <summary>
    /// These attributes keep values that were saved under the older field names.
    /// </summary>
    [FormerlySerializedAs("isPlayerLine")]
    [FormerlySerializedAs("isNonTargetActor")]
    public                 bool            isOtherActor;
    public                 LocalizedString text;
    [CanBeNull] public     UltEvent        onStatementShown;
    public                 AudioEffect     audioEffect;
}

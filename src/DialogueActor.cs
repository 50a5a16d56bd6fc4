/*
 * Holds a dialogue speaker's localized display name and typing sound; an empty localized string
 * gives an empty name without a lookup.
 */
using Audio;
using UnityEngine;
using UnityEngine.Localization;

public class DialogueActor : MonoBehaviour
{
    [SerializeField]
    private LocalizedString displayName;
    [SerializeField]
    private AudioEffect typingSound;
    
    public AudioEffect TypingSound => typingSound;

    public string DisplayName => displayName.IsEmpty ? string.Empty : displayName.GetLocalizedString();
}

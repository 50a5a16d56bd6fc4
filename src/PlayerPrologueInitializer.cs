/*
 * Decides at Awake whether the player uses the prologue sword. In cave0 before the sword is
 * received, it only sets the flag. After the sword is received, or in prologuedream, it clears the
 * flag and this object removes itself. Any other scene sets the flag and also restyles the level.
 */
using System.Collections.Generic;
using Audio;
using Combat;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class PlayerPrologueInitializer : MonoBehaviour
{
    [SerializeField] private Fjor player;
    [SerializeField] private int dmgChange = -1;
    [SerializeField] private List<Hit> hitsToModifyDmg;
    [SerializeField] private List<Light2D> lightsToSetColor;
    [SerializeField] private List<ParticleSystem> toDisable;
    [SerializeField] private List<SpriteRenderer> toDisableRen;
    [SerializeField] private List<AudioEffect> replaceSounds1;
    [SerializeField] private AudioClip replacedSound1;
    [SerializeField] private Color lightColor;
    [SerializeField] private float replacedVol1 = 0.2f;

    public void Awake()
    {
        // In cave0, having already received the sword sends the flow to the second branch.
        if (LevelManager.ActiveSceneID == "cave0" && !PlayerProfile.HasWorldFlag("RECEIVED_SWORD"))
        {
            player.UsePrologueSword = true;
        }
        else if (PlayerProfile.HasWorldFlag("RECEIVED_SWORD") ||
                 LevelManager.ActiveSceneID == "prologuedream")
        {
            player.UsePrologueSword = false;
            Destroy(gameObject);
        }
        else
        {
            player.UsePrologueSword = true;
            foreach (var hit in hitsToModifyDmg)
            {
                // Shifts each listed hit's damage, so a damage of 3 with dmgChange -1 becomes 2.
                hit.damage += dmgChange;
            }

            foreach (var lig in lightsToSetColor)
            {
                lig.color = lightColor;
            }

            foreach (var par in toDisable)
            {
                // The emission module is a struct handle, and setting enabled on this copy still
                // changes the particle system.
                var emission = par.emission;
                emission.enabled = false;
            }

            foreach (var par in toDisableRen)
            {
                par.enabled = false;
            }

            foreach (var aud in replaceSounds1)
            {
                aud.volume = replacedVol1;
                // Each audio effect needs at least one clip, and only the first one is replaced.
                aud.clips[0] = replacedSound1;
            }
        }
    }
}

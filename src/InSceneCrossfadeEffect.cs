/*
 * Fades the screen out, can move the player to this object's position and set their facing while
 * dark, then fades back in. When teleporting, gravity is switched off and forces are cleared at
 * once. After one second, gravity comes back and the saved vertical force is re-applied.
 */
using System.Collections;
using Zalvavia.Physics;
using UnityEngine;

public class InSceneCrossfadeEffect : EffectBase
{
    [SerializeField] private bool teleportPlayerToThisOnEnd;
    [SerializeField] private bool writeFacing;
    [SerializeField] private bool faceRight = true;

    #region No Instance Base Hooks

    protected override void OnPlay()
    {
        var crossfadeInstance = this;
        var playerMovement = LevelManager.Player.Movement;
        // The vertical force is read before StopForces, so it can be restored once the fade ends.
        var yForce = playerMovement.TotalForce.y;
        
        if (teleportPlayerToThisOnEnd)
        {
            playerMovement.AffectedByGravity = false;
            playerMovement.StopForces();
        }

        IEnumerator OnPlay()
        {
            // Timeline: a 0.5 s fade-out, then the teleport, another 0.5 s, and a 0.2 s fade-in.
            ScreenUtility.FadeOut();
            yield return new WaitForSeconds(0.5f);

            if (crossfadeInstance.teleportPlayerToThisOnEnd)
            {
                playerMovement.SetPosition(transform.position);
                
                if (crossfadeInstance.writeFacing)
                {
                    LevelManager.Player.Flippable.Face(faceRight ? 1 : -1);
                }
            }

            yield return new WaitForSeconds(0.5f);

            // Gravity and yForce are re-applied whether or not a teleport took place.
            playerMovement.AffectedByGravity = true;
            playerMovement.AddForceY(yForce);
        
            ScreenUtility.FadeIn(null, 0.2f);
        }

        StartCoroutine(OnPlay());
    }

    protected override void OnStop()
    {
        
    }

    #endregion
}

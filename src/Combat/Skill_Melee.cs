/*
 * Links each AreaOfEffect to the Hit at the same index, so an overlap on areas[i] makes the player
 * deal hits[i] to the overlapped target.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Combat
{
    public class Skill_Melee : Skill
    {
        [SerializeField] private Fjor player;
        [SerializeField] private AreaOfEffect[] areas;
        [SerializeField] private Hit[] hits;

        void Awake() {
            for (var i = 0; i < areas.Length; i++) {
                var area = areas[i];
                // A for-loop variable is shared by every lambda, so copying it gives each handler
                // its own index. hits must be at least as long as areas, and it is indexed when
                // the overlap fires.
                var index = i;
                area.overlapDetected += x => OnAreaOverlap(x, hits[index]);
            }
        }

        void OnAreaOverlap(IHittable obj, Hit hit) {
            player.DealHit(hit, obj);
        }
    }
}

/*
 * Lets a projectile be knocked back by a Neutral-faction hit, which turns it against its former
 * side. ReceiveHit ignores hits that arrive within delayBeforeReflectable seconds of Awake, and
 * hits from any faction other than Neutral. Otherwise it calls Reflect with a horizontal direction
 * taken from the hit. Reflect runs at most once, and it either redirects this projectile or spawns
 * reflectedPrefab and destroys this object. The projectile that flies on gets a new speed, can
 * lose drag and gravity, and has its area of effect handed to the player.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

namespace Combat {
    [RequireComponent(typeof(ProjectileBase))]
    public class ProjectileReflectableMod : MonoBehaviour, IHittable {

    [SerializeField] private AreaOfEffect aoe;
    [SerializeField] private HitEvent onReflect;
    [FormerlySerializedAs("separateEffectForResonator")]
    [SerializeField] bool spawnOtherOnReflectWithResonator;
    [SerializeField] private ProjectileBase reflectedPrefab;
    [SerializeField] HitEvent onReflectIfResonator;
    
    [SerializeField] private bool toggleAoeDetection = true;
    [SerializeField] private bool disableGravity = true;
    [SerializeField] private float damageMulti = 10f;
    [SerializeField] private float reflectedVelocityBase = 100f;
    
    [SerializeField] private float offsetYdirection;

    [SerializeField] private Trigger overrideLayerMaskTrigger;
    [SerializeField] private LayerMask overrideLayerMask;

    public float delayBeforeReflectable = .1f;
    
    ProjectileBase _proj;
    /// <summary>
    /// Without an AreaOfEffect the object reports the Enemy faction.
    /// </summary>
    public Faction Faction => aoe ? aoe.Faction : Faction.Enemy;
    public bool CountAsCharacter => false;
    public Transform Center => transform;

    bool _reflected;
    float _timeCreated;

    void Awake() {
        _timeCreated = Time.time;
        _proj = GetComponent<ProjectileBase>();
        if (!aoe) aoe = GetComponent<AreaOfEffect>();
    }

    public void Reflect(Hit reflectingHit, Vector2 direction) {
        if (_reflected) return;
        _reflected = true;
        
        // The replacement prefab is used only when the option is set and the CrystalResonator
        // skill is unlocked.
        var isResonator = spawnOtherOnReflectWithResonator && SkillTree.IsUnlocked("CrystalResonator");
        
        var p = isResonator? Instantiate(reflectedPrefab, transform.position, Quaternion.identity) : _proj;
        
        p.SetDirection(direction.PlusY(offsetYdirection));
        // The speed is reflectedVelocityBase times the hit damage clamped to 5..7, but never less
        // than the current speed. With base 100 and damage 12 the speed is 700, but a projectile
        // already moving at 800 keeps 800.
        var speed = Mathf.Max(reflectedVelocityBase * Mathf.Clamp(reflectingHit.damage, 5, 7), p.Velocity.magnitude);
        p.DeactivateAndOverrideVelocity(speed);
        
        if (p.Body && disableGravity) {
            p.Body.drag = 0;
            p.Body.gravityScale = 0;
        }

        var aoe = p.AoE;
        
        if (aoe) {
            aoe.Faction = Faction.Player;
            aoe.SetHitDealer(LevelManager.Player);
            // A spawned resonator prefab keeps its own hit settings. Only a reflected original is
            // made to bypass blocking and grace periods, with its damage multiplied and rounded: 3
            // times 10 gives 30.
            if (!isResonator) {
                aoe.Hit.type = HitSourceType.BypassBlock;
                aoe.Hit.bypassGracePeriod = true;
                aoe.Hit.damage = Mathf.RoundToInt(aoe.Hit.damage * damageMulti);
                // Ending and then beginning overlap detection restarts the area's detection after
                // its faction and hit were changed.
                if (toggleAoeDetection) {
                    aoe.EndOverlapDetection();
                    aoe.BeginOverlapDetection();
                }
            }
        }

        if (overrideLayerMaskTrigger) {
            overrideLayerMaskTrigger.SetLayerMask(overrideLayerMask);
        }
        
        onReflect.Invoke(reflectingHit);
            
        // The object is destroyed only after onReflect has run, so listeners still see this
        // object.
        if (isResonator) Destroy(gameObject);
    }

    public HitResult ReceiveHit(Hit hit)
    {
        if (_timeCreated + delayBeforeReflectable > Time.time) {
            return HitResult.Ignored;
        }
        if (hit.Faction != Faction.Neutral) return HitResult.Ignored;
            
        Reflect(hit, Vector2.right * hit.XDirection);
        return HitResult.Success;
    }

    public GameObject GameObject => gameObject;
    /// <summary>
    /// Returns +1 when the target lies to the right or straight above or below (x of 0), and -1
    /// otherwise.
    /// </summary>
    public int FacingDirection => _proj.directionToTarget.x >= 0 ? 1 : -1;
    }
}

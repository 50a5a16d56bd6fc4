/*
 * Fires a projectile along with the player's attacks, at most once per cooldown. It aims at the
 * closest visible hittable or, with none nearby, forward with a small random downward tilt.
 */
using Combat;
using UnityEngine;
using Zalvavia.Input;

public class CoordinatedAttackSource : MonoBehaviour
{
    [SerializeField]
    private float cooldown = 1;
    [SerializeField]
    private ParticleSystem onSpawnFX;
    [SerializeField]
    private ProjectileBase projectile;
    private Fjor _player;
    private float _lastTimeFired = -100;
    private bool _didAttack;

    private void Awake()
    {
        _player = LevelManager.Player;
    }

    private void Update()
    {
        float timeSinceLastFire = Time.time - _lastTimeFired;
        // Presses within 0.2 s of a shot are ignored; later ones are latched in _didAttack until
        // the cooldown ends. With cooldown 1, a press 0.5 s after a shot fires just past 1 s.
        if (timeSinceLastFire > 0.2f)
        {
            if (InputProvider.PrimaryAttack.IsPressed) _didAttack =true;
            else if (ArtifactInventory.IsActive<ArtifactDashDamage>() && InputProvider.Dash.IsPressed) _didAttack =true;
        }
        
        if (timeSinceLastFire > cooldown && _didAttack)
        {
            _didAttack = false;
            _lastTimeFired = Time.time;
            Shoot();
        }
    }

    private void Shoot()
    {
        Vector2 pos = transform.position;
        ProjectileBase projectileInstance = Instantiate(projectile, pos, Quaternion.identity);
        Vector2 targetingDir;
        if(!Fjor.anyHittableNearby)
            targetingDir = (Vector2.right * _player.Flippable.FacingDirection).PlusY(Random.Range(-0.4f, 0));
        else 
            targetingDir = ((Vector2)Fjor.VisibleClosestHittable.Center.position - pos);
        projectileInstance.SetDirection(targetingDir);
        projectileInstance.Activate();

        onSpawnFX.Play();
    }
}

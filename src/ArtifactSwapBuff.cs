/*
 * Swapping weapons while equipped and ready charges the artifact for the weapon swapped to and
 * starts the cooldown. The next attack made with that same weapon spends the charge. It launches a
 * spear or sword projectile, chosen by `UsingAltWeapon`, just ahead of the player, with its damage
 * set to `damage`.
 */
using Combat;
using UnityEngine;

public class ArtifactSwapBuff : Artifact
{
    [SerializeField] private ProjectileBase swordProjectile;
    [SerializeField] private ProjectileBase spearProjectile;

    [SerializeField] private int damage = 3;
    
    private bool _chargedUp;
    /// <summary>
    /// The weapon ID from the swap event, compared against the player's `WeaponID` on attack.
    /// </summary>
    private int _chargedWeapon;
    
    
    protected override void OnActivate()
    {
        _chargedUp = false;
        EventCenter.AddListener<PlayerUsedAttackEvent>(OnAttacked);
        EventCenter.AddListener<PlayerSwitchedWeaponEvent>(OnSwapWeapon);
    }

    protected override void OnDeactivate()
    {
        _chargedUp = false;
        EventCenter.RemoveListener<PlayerUsedAttackEvent>(OnAttacked);
        EventCenter.RemoveListener<PlayerSwitchedWeaponEvent>(OnSwapWeapon);
    }

    private void OnSwapWeapon(PlayerSwitchedWeaponEvent e)
    {
        if (!Equipped)
            return;
        
        if (!IsReady)
            return;
        
        _chargedUp = true;
        _chargedWeapon = e.id;
        
        StartCooldown();
        
        onTriggered.Invoke();
    }

    private void OnAttacked(PlayerUsedAttackEvent a)
    {
        if (!_chargedUp)
            return;
        
        // Attacking with another weapon keeps the charge until the charged weapon is used again.
        if (_chargedWeapon != LevelManager.Player.WeaponID)
            return;

        _chargedUp = false;
        
        // Spawned 16 units ahead of the player's center in the facing direction.
        var spawned = Instantiate(LevelManager.Player.UsingAltWeapon ? spearProjectile : swordProjectile, LevelManager.Player.Center.position.PlusX(LevelManager.Player.FacingDirection * 16) , Quaternion.identity);

        var dir = Vector2.right * LevelManager.Player.FacingDirection;
        // `Random.Range(0, 2)` yields 0 or 1, picking up or down. Facing right with an offset of
        // 0.35 upward gives direction (1, 0.35), which is not normalized.
        dir.y += Random.Range(0.32f, 0.42f) * (Random.Range(0, 2) == 0 ? 1 : -1);
        
        spawned.SetDirection(dir);

        spawned.AoE.Hit.damage = damage;
        
        // The sword's velocity comes from the same direction times a random initial speed; for the
        // spear only `SetDirection` is applied.
        if (!LevelManager.Player.UsingAltWeapon)
            spawned.Velocity = dir * spawned.InitialSpeed.GetRandomValue();
        spawned.Activate();
    }
}

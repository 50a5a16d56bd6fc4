/*
 * Holds one combatant caught by an area-of-effect overlap. While the catcher is active, it stuns
 * the target for two seconds, stops its forces, turns off its gravity and pins it 24 units below
 * the catcher every frame until Active is set false. Fjor escapes when caught during a block or
 * perfect-block window, which also deactivates the catcher.
 */
using System.Collections;
using Combat;
using UnityEngine;

public class CharacterCatcher : MonoBehaviour
{
    [SerializeField]
    private AreaOfEffect aoe;

    private Combatant _target;
    private bool _active;
    
    // Start is called before the first frame update
    private void Start()
    {
        aoe.overlapDetected += Catch;
    }
    
    public bool Active
    {
        get => _active;
        set
        {
            _active = value;
            if (!_active) 
                Release();
        }
    }

    private void Catch(IHittable c)
    {
        // Only one combatant is held at a time.
        if(!Active || _target) 
            return;
        
        _target = c.GameObject.GetComponent<Combatant>();

        if (_target is Fjor fjor)
        {
            if (fjor.IsPerfectBlockWindow || fjor.IsBlockWindow)
            {
                _target = null;
                _active = false;
                return;
            }
        }
        _target.Stun(2f);
        _target.Movement.StopForces();
        _target.Movement.AffectedByGravity = false;

        StartCoroutine(MoveTarget());
    }

    private void Release()
    {
        if (_target)
        {
            // Writes the field directly instead of going through Active, because the setter calls
            // Release.
            _active = false;
            StopAllCoroutines();
            
            _target.Movement.StopForces();
            _target.Movement.AffectedByGravity = true;
            _target.Unstun();
            _target = null;
        }
        
    }

    private IEnumerator MoveTarget()
    {
        while (true)
        {
            _target.SetPosition(transform.position.PlusY(-24));
            yield return null;
        }
    }
}

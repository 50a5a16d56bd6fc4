/*
 * Collects the combatants that overlap this object's BoxCollider2D, reached through the static
 * singleton Instance.
 */
using Combat;
using UnityEngine;

public class EnemiesOnScreenDetector : Singleton<EnemiesOnScreenDetector>
{
	private BoxCollider2D _c;
	
	private void Awake()
	{
		_c = GetComponent<BoxCollider2D>();
	}
	
	public static Combatant[] GetAll()
	{
		// The box is centred at the transform position plus the collider offset and uses the
		// collider's raw size, so transform scale and rotation are ignored. _c is assigned only in
		// Awake.
		return Physics2DUtility.OverlapBoxForCombatants(((Vector2)Instance.transform.position) + Instance._c.offset, Instance._c.size).ToArray();
	}
}

/*
 * Base component for trigger volumes. It holds the gizmo colour and toggles, fetches the object's
 * Collider2D lazily, and on Awake checks that the object sits on the Trigger layer.
 */
using System;
using Combat;
using UnityEngine;
using UnityEngine.Serialization;

public class TriggerBase : MonoBehaviour
{
    [SerializeField]
    private Color color = new Color(0.2f, 0.8f, 1f, 0.25f);

    public bool drawGizmoSelected = true;

    public bool drawGizmoNonSelected = true;

    private Collider2D _col;
    public const string TRIGGER_LAYER = "Trigger";

    public Color SelectedOutline => color.WithA(color.a);

    /// <summary>
    /// Halves the configured alpha for unselected drawing. With the default alpha of 0.25, this
    /// outline gets 0.125.
    /// </summary>
    public Color NonselectedOutline => color.WithA(color.a / 2f);

    public Collider2D Col 
    {
	    get
	    {
		    // Unity's == also treats a destroyed collider as null, so the cache refills after
		    // destruction. GetComponent returns the first Collider2D if there are several.
		    if (_col == null)
		    {
			    _col = GetComponent<Collider2D>();
		    }
		    return _col;
	    }
    }
    
	private void Awake() 
	{
		var triggerLayer = LayerMask.NameToLayer(TRIGGER_LAYER);
		// NameToLayer returns -1 for an unknown layer name. Throwing here stops the rest of Awake.
		if (triggerLayer == -1) 
		{
			throw new Exception($"Trigger layer was renamed or deleted. This shouldn't have happened! The trigger is disabled.  {this.name}" );
		}
		
		if (!GetComponent<ProjectileBase>()) // Projectiles are the exception since they destroy on trigger collision, so the layer should be Projectile
		{
			// Objects with a ProjectileBase skip this check. Other objects on the Projectile
			// layer, or whose name contains Boulder, are accepted without a log and Awake returns
			// early.
			if (gameObject.layer != triggerLayer)
			{
				if(gameObject.layer == LayerMask.NameToLayer("Projectile"))
					return;
				
				if (this.name.Contains("Boulder"))
					return;
				
				Debug.LogError(
					"Trigger has a wrong layer! Must be Trigger, Projectile or Boulder", 
					this.gameObject);						
			}
		}
		
		foreach (var col in GetComponents<Collider2D>())
		{
			if (col.isTrigger)
			{
				return;
			}
		}
	}
}

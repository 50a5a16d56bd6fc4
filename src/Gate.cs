/*
 * Toggle switches the gate between closed (sprite and collider on) and open (both off), and is
 * ignored while the object or component is disabled.
 */
using UnityEngine;

public class Gate : MonoBehaviour
{
    [SerializeField]
    private bool startClosed;

    private SpriteRenderer _renderer;
    private Collider2D _collider2D;

    private bool _closed;

    private void Start()
    {
        _collider2D = GetComponent<Collider2D>();
        _renderer = GetComponent<SpriteRenderer>();
        _renderer.color = _renderer.color.WithA(1f);
        // Inverted so the Toggle call below ends on startClosed.
        _closed = !startClosed;
        Toggle();
    }

    public void Toggle()
    {
        if (!gameObject.activeSelf)
            return;

        if (!enabled)
            return;

        _closed = !_closed;
        _collider2D.enabled = _closed;
        _renderer.enabled = _closed;
    }
}

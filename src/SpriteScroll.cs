/*
 * Scrolls the sprite's material each frame by adding speed times frame time to an offset and
 * writing it to the shader's _Offset vector.
 */
using UnityEngine;

public class SpriteScroll : MonoBehaviour
{
  [SerializeField]
  private float scrollSpeedX;

  [SerializeField]
  private float scrollSpeedY;

  private static readonly int Offset = Shader.PropertyToID("_Offset");

  private SpriteRenderer _ren;
  private Vector2 _offset;

  private void Start()
  {
    this._ren = this.GetComponent<SpriteRenderer>();
  }

  private void Update()
  {
    this._offset.x += Time.deltaTime * this.scrollSpeedX;
    this._offset.y += Time.deltaTime * this.scrollSpeedY;
    // Reading material rather than sharedMaterial makes the offset apply to this renderer only.
    this._ren.material.SetVector(SpriteScroll.Offset, this._offset);
  }
}

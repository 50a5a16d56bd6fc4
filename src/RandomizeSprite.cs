/*
 * Gives every listed renderer the same randomly chosen sprite and, if enabled, the same random x
 * and y flips.
 */
using UnityEngine;

public class RandomizeSprite : MonoBehaviour
{
    [SerializeField] private Sprite[] sprites;
    [SerializeField] private bool randomizeFlipX;
    [SerializeField] private bool randomizeFlipY;
    [SerializeField] private SpriteRenderer[] rens;

    private void Start()
    {
        // The rolls are made once, before the loop, so all renderers end up matching instead of
        // each rolling alone.
        int rndFlipX = Random.Range(0, 2);
        int rndFlipY = Random.Range(0, 2);
        int idx = Random.Range(0, sprites.Length);

        foreach (SpriteRenderer spriteRenderer in rens)
        {
            spriteRenderer.sprite = sprites[idx];
            if (randomizeFlipX) spriteRenderer.flipX = rndFlipX == 1;
            if (randomizeFlipY) spriteRenderer.flipY = rndFlipY == 1;
        }
    }
}

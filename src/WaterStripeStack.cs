/*
 * Builds a stack of tiled water stripes at Start. Each stripe sits one stripeHeight higher and
 * zSpacing deeper, is scaled up by depth and sorted further back. Update then sways each stripe's
 * x with a sine wave.
 */
using UnityEngine;

public class WaterStripeStack : MonoBehaviour
{
    public Sprite[] stripeSprites; // Assign the stripe sprites here
    public int stripeCount = 64;          // Number of stripes
    public float stripeHeight = 1f;        // Height of each stripe
    public int zSpacing = 100;            // Z-depth difference between each stripe
    public float cameraZ = -820.3414f;

    public float waveAmplitude = 5f;       // Height of the wave
    public float waveFrequency = 1f;       // Speed of wave animation

    private GameObject[] stripes;
    private float[] waveOffsets;

    void Start()
    {
        // The loop below needs a different sprite from the last one, so with fewer than two
        // sprites it could never finish.
        if (stripeSprites.Length < 2)
        {
            Debug.LogError("Please assign at least 2 stripe sprites to avoid repetition.");
            return;
        }

        stripes = new GameObject[stripeCount];
        waveOffsets = new float[stripeCount];

        int prevSpriteIndex = -1;

        for (int i = 0; i < stripeCount; i++)
        {
            GameObject stripe = new GameObject($"Stripe_{i}");
            stripe.transform.parent = transform;

            SpriteRenderer sr = stripe.AddComponent<SpriteRenderer>();
            int newSpriteIndex;
            do
            {
                newSpriteIndex = Random.Range(0, stripeSprites.Length);
            } while (newSpriteIndex == prevSpriteIndex); // Prevent consecutive sprites from being the same

            prevSpriteIndex = newSpriteIndex;
            sr.sprite = stripeSprites[newSpriteIndex];

            sr.sortingLayerName = "BG-Near";
            // With zSpacing 100, stripe 0 gets order -20 and stripe 1 gets -120, so deeper stripes
            // draw behind.
            sr.sortingOrder = -i * zSpacing - 20;
            sr.drawMode = SpriteDrawMode.Tiled;
            sr.size = sr.size.WithX(30000f);

            // Initial Position
            float offsetZ = i * zSpacing;
            float offsetY = i * stripeHeight;
            stripe.transform.localPosition = new Vector3(0, offsetY, offsetZ);

            // With the defaults, stripe 1 has offsetZ 100 and scale 100 / 820.3414 + 1 ≈ 1.12.
            // Stripe 0 keeps scale 1.
            float scaleM = offsetZ / -cameraZ + 1;

            stripe.transform.localScale = stripe.transform.localScale.MulY(scaleM).MulX(scaleM);

            stripes[i] = stripe;
            waveOffsets[i] = Random.Range(0f, 1000f); // Unique wave phase
        }
    }

    void Update()
    {
        // This loops over stripeCount, which must still match the array size set in Start.
        for (int i = 0; i < stripeCount; i++)
        {
            Transform stripe = stripes[i].transform;

            // Calculate wave displacement
            float wave = Mathf.Sin(Time.time * waveFrequency + waveOffsets[waveOffsets.Length-(i+1)]) * waveAmplitude;

            // Apply wave to position
            Vector3 pos = stripe.localPosition;
            // x is rebuilt from the index each frame rather than added to, so the wave never
            // drifts.
            pos.x = i * stripeHeight + wave;
            stripe.localPosition = pos;
        }
    }
}

/*
 * Emits particles one at a time, at random delays, from a fixed set of spawn points spread over a
 * rectangle centered on (0,0). Awake lays the area out as a grid with one jittered point per cell
 * and shuffles the points. EmitLoop then waits, picks a point, emits from it and records it. Each
 * pick samples a few random candidates and favors one whose grid cell lies far from the last few
 * spawns. Those spawns are kept in a small ring buffer that Prewarm and the loop share.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Emits particles from spots spread over an area, without repeatedly
/// picking nearby / identical spawn positions in short succession.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class AreaParticleEmitter : MonoBehaviour
{
    [Header("Area")]
    public Vector2 areaSize = new Vector2(10f, 5f);
    public int slotCount = 20;                 // number of distinct spawn slots across the area
    [Range(0f, 1f)]
    public float jitter = 0.8f;                // per-slot random offset inside its cell (0 = exact grid, 1 = full cell)

    [Header("Timing")]
    public DelayMode delayMode = DelayMode.Uniform;
    public float minDelay = 0.1f;              // used when delayMode == Uniform
    public float maxDelay = 1f;
    public float meanDelay = 0.5f;             // used when delayMode == Poisson

    [Header("Spawn Spacing")]
    [Tooltip("How many cells away from recent spawns are forbidden. 0 = only same cell, 1 = also adjacent cells.")]
    public int forbiddenCellRadius = 1;
    [Tooltip("How many recent spawns to compare against.")]
    public int recentSpawnMemory = 3;
    [Tooltip("How many random candidates to try before settling for the best one.")]
    public int candidateTries = 10;

    [Header("Startup")]
    public bool prewarm = true;
    public int prewarmParticles = 4;
    public bool playOnEnable = true;

    public enum DelayMode { Uniform, Poisson }

    private ParticleSystem ps;
    private Slot[] slots;
    /// <summary>
    /// Grid size chosen by BuildSlots; cols times rows can exceed slotCount, which leaves the last
    /// cells without a slot.
    /// </summary>
    private int cols, rows;

    /// <summary>
    /// Ring buffer of recently used slot indices, where -1 marks an entry never written;
    /// recentCount is how many entries are filled and recentWriteIndex is where the next one goes.
    /// </summary>
    private int[] recentSlots;
    private int recentCount;
    private int recentWriteIndex;

    /// <summary>
    /// One spawn point: its jittered position plus the grid cell it came from, which the spacing
    /// checks use instead of the position.
    /// </summary>
    private struct Slot
    {
        public Vector3 position;
        public int cellX;
        public int cellY;
    }

    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        // Slots are built only here, so changing area or slot settings later does not rebuild
        // them.
        BuildSlots();
        // At least one entry, so the modulo in RememberSlot never divides by zero, even when
        // recentSpawnMemory is 0 or negative.
        recentSlots = new int[Mathf.Max(1, recentSpawnMemory)];
        for (int i = 0; i < recentSlots.Length; i++) recentSlots[i] = -1;
    }

    private void OnEnable()
    {
        if (playOnEnable)
        {
            Play();
        }
    }

    private void OnDisable()
    {
        if (playOnEnable)
            Stop();
    }

    /// <summary>
    /// Prewarm emits immediately; each call then starts its own EmitLoop, and Stop ends all of them
    /// together.
    /// </summary>
    public void Play()
    {
        if (prewarm)
            Prewarm();
        StartCoroutine(EmitLoop());
    }

    public void Stop()
    {
        ps.Stop();
        StopAllCoroutines();
    }

    private void BuildSlots()
    {
        slots = new Slot[slotCount];

        // Try to keep the area roughly square: e.g. 20 slots in a 2:1 area -> ~7 cols x 3 rows
        float aspect = areaSize.x / areaSize.y;
        cols = Mathf.CeilToInt(Mathf.Sqrt(slotCount * aspect));
        rows = Mathf.CeilToInt((float)slotCount / cols);

        float cellW = areaSize.x / cols;
        float cellH = areaSize.y / rows;
        Vector2 origin = new Vector2(-areaSize.x * 0.5f, -areaSize.y * 0.5f);

        int index = 0;
        // With 20 slots in 7 by 3 cells there are 21 cells, so the index check stops the loops
        // before writing past the array.
        for (int y = 0; y < rows && index < slotCount; y++)
        {
            for (int x = 0; x < cols && index < slotCount; x++, index++)
            {
                float cx = origin.x + (x + 0.5f) * cellW;
                float cy = origin.y + (y + 0.5f) * cellH;

                // With jitter 0.8 and a 2-unit-wide cell, the point moves at most 0.8 either way,
                // which keeps it inside the cell's half-width of 1.
                float jx = Random.Range(-0.5f, 0.5f) * cellW * jitter;
                float jy = Random.Range(-0.5f, 0.5f) * cellH * jitter;

                slots[index] = new Slot
                {
                    position = new Vector3(cx + jx, cy + jy, 0f),
                    cellX = x,
                    cellY = y
                };
            }
        }

        // After shuffling, a slot's index says nothing about where it lies; cellX and cellY travel
        // with each slot, so spacing still works.
        Shuffle(slots);
    }

    private IEnumerator EmitLoop()
    {
        while(true)
        {
            // The wait comes first, so the loop's first particle appears one sampled delay after
            // Play.
            float waitTime = SampleDelay();
            yield return new WaitForSeconds(waitTime);

            int index = GetNextSlotIndex();
            EmitFromSlot(index);
            RememberSlot(index);
        }
    }

    private void EmitFromSlot(int index)
    {
        var emitParams = new ParticleSystem.EmitParams
        {
            position = slots[index].position,
        };
        // Only position is set; every other particle property comes from the system's own
        // settings.
        ps.Emit(emitParams, 1);
    }

    // Index selection: prefer slots whose cell isn't near any recent spawn

    private int GetNextSlotIndex()
    {
        if (slots == null || slots.Length == 0) return 0;
        // With no history there is nothing to space away from, so any slot will do.
        if (recentCount == 0) return Random.Range(0, slots.Length);

        // Try a few random candidates and keep the one that's farthest (cell-wise)
        // from all recent spawns. This discourages clumping while staying random.
        int best = Random.Range(0, slots.Length);
        // best starts as a random slot, which is returned when every try lands on a recently used
        // slot or candidateTries is 0.
        int bestScore = int.MinValue;

        for (int t = 0; t < candidateTries; t++)
        {
            int candidate = Random.Range(0, slots.Length);
            // Exact repeats of a remembered slot are skipped outright and never scored.
            if (IsRecentlyUsed(candidate))
                continue;

            int score = ScoreCandidate(candidate);
            if (score > bestScore)
            {
                bestScore = score;
                best = candidate;
            }
            // Good enough -- spacing criterion satisfied
            if (score > 0) return candidate;
        }

        // No candidate cleared the radius, so the least bad one wins: with radius 2, a slot two
        // cells away scores -998 and beats an adjacent one at -999.
        return best;
    }

    private bool IsRecentlyUsed(int candidate)
    {
        for (int i = 0; i < recentCount; i++)
        {
            if (recentSlots[i] == candidate) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the Chebyshev cell distance to the nearest remembered spawn, or -1000 plus the
    /// distance as soon as one spawn lies within forbiddenCellRadius. With radius 1, cell (4,2)
    /// against a recent (5,1) scores -999; against only (1,2) it scores 3.
    /// </summary>
    private int ScoreCandidate(int candidate)
    {
        var c = slots[candidate];
        int minDist = int.MaxValue;

        for (int i = 0; i < recentCount; i++)
        {
            int recentIdx = recentSlots[i];
            // Skips buffer entries that still hold the -1 placeholder.
            if (recentIdx < 0) continue;
            var prev = slots[recentIdx];

            int dx = Mathf.Abs(c.cellX - prev.cellX);
            int dy = Mathf.Abs(c.cellY - prev.cellY);
            int cellDist = Mathf.Max(dx, dy); // Chebyshev distance in cell units

            if (cellDist <= forbiddenCellRadius) return -1000 + cellDist;
            if (cellDist < minDist) minDist = cellDist;
        }

        return minDist;
    }

    /// <summary>
    /// With memory 3, indices are written to positions 0, 1 and 2, then position 0 is overwritten;
    /// recentCount stops growing at 3.
    /// </summary>
    private void RememberSlot(int index)
    {
        recentSlots[recentWriteIndex] = index;
        recentWriteIndex = (recentWriteIndex + 1) % recentSlots.Length;
        if (recentCount < recentSlots.Length) recentCount++;
    }

    private float SampleDelay()
    {
        if (delayMode == DelayMode.Uniform)
            return Random.Range(minDelay, maxDelay);

        // Exponential inter-arrival times -> Poisson process
        float u = Random.value;
        // Example: meanDelay 0.5 and u = 0.632 give -ln(0.368) times 0.5, about 0.5 seconds; a
        // larger u gives a longer gap.
        return -Mathf.Log(1f - u) * meanDelay;
    }

    private void Prewarm()
    {
        // Warm-up picks go through the same selection and history, so the loop's first pick
        // already keeps its distance from them.
        int count = Mathf.Min(prewarmParticles, slots.Length); // don't overshoot capacity
        for (int i = 0; i < count; i++)
        {
            int index = GetNextSlotIndex();
            EmitFromSlot(index);
            RememberSlot(index);
        }
    }

    /// <summary>
    /// Fisher–Yates: the int Range excludes its upper bound, so j runs from i to the last index.
    /// </summary>
    private static void Shuffle(Slot[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            int j = Random.Range(i, array.Length);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }
}

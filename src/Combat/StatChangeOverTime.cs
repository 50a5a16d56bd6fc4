/*
 * Changes a stat by a fixed amount on a timer, either for a set number of ticks or indefinitely.
 * InstantiateFor puts a child object under the stat with a component running a coroutine. The
 * coroutine does an optional immediate tick, then one tick per time step until the ticks run out
 * or the stat is gone, then destroys itself and invokes onFinish. Pause blocks ticks until Resume;
 * PauseFor skips ticks for a time counted in whole steps.
 */
using System.Collections;
using UnityEngine;

namespace Combat
{
    [System.Serializable]
    public struct StatChangeOverTimeSettings
    {
        public bool infinite;
        public bool firstTickImmediately;
        [Range(0, 100)] public int totalTicks;
        public int changePerTick;
        [Range(0.016f, 100)] public float timeStep;
        [SerializeField, ReadOnly] public int ticksLeft;

        public StatChangeOverTimeSettings(int totalTicks, int changePerTick, float timeStep, bool firstTickImmediately = false)
        {
            this.totalTicks = totalTicks;
            this.changePerTick = changePerTick;
            this.timeStep = timeStep;
            this.ticksLeft = totalTicks;
            this.infinite = false;
            this.firstTickImmediately = firstTickImmediately;
        }

        public StatChangeOverTimeSettings(bool infinite, int changePerTick, float timeStep, bool firstTickImmediately = false)
        {
            this.changePerTick = changePerTick;
            this.timeStep = timeStep;
            this.infinite = infinite;
            // This constructor sets no tick count, so with infinite false it yields settings that
            // InstantiateFor refuses.
            this.totalTicks = 0;
            this.ticksLeft = 0;
            this.firstTickImmediately = firstTickImmediately;
        }

        public StatChangeOverTime InstantiateFor(Stat stat) => StatChangeOverTime.InstantiateFor(stat, this);
    }

    public class StatChangeOverTime : MonoBehaviour
    {
        [SerializeField, ReadOnly]
        private StatChangeOverTimeSettings stngs;

        private Stat stat;
        private float pauseTimeLeft = 0;
        private bool forcePaused;

        public System.Action onFinish;

        public static StatChangeOverTime InstantiateFor(Stat stat, StatChangeOverTimeSettings settings)
        {
            // Returns null instead of a component when there is nothing to do: no ticks and not
            // infinite.
            if (settings.totalTicks <= 0 && !settings.infinite)
            {
                return null;
            }

            var go = new GameObject(stat.GetType() + "_OverTimeEffect");
            go.transform.SetParent(stat.transform);

            // ticksLeft is reset from totalTicks, so any value it had in the passed copy is
            // ignored.
            settings.ticksLeft = settings.totalTicks;
            var instance = go.AddComponent<StatChangeOverTime>();
            instance.stngs = settings;
            instance.stat = stat;
            instance.InitializeTicking();
            return instance;
        }

        private bool Finished => !stngs.infinite && !(stngs.ticksLeft > 0);

        public void Restart()
        {
            // Restarting keeps the remaining ticks but starts a fresh timer, and the immediate
            // first tick fires again if set.
            StopAllCoroutines();
            InitializeTicking();
        }

        public void InitializeTicking()
        {
            StartCoroutine(TickTimer());
        }

        public void PauseFor(float time)
        {
            pauseTimeLeft = Mathf.Max(0f, time);
        }

        public void Pause()
        {
            forcePaused = true;
        }

        public void Resume()
        {
            pauseTimeLeft = 0;
            forcePaused = false;
        }

        public void Stop()
        {
            if (gameObject)
            {
                StopAllCoroutines();
                // Destroy takes effect at the end of the frame, so onFinish still runs on a live
                // component.
                Destroy(gameObject);
                onFinish?.Invoke();
            }
        }

        void Tick()
        {
            // A forced pause skips ticks without using up time.
            if (forcePaused)
                return;

            if (pauseTimeLeft > 0)
            {
                // Each skipped tick takes one step off the pause. With a 0.5 s step, PauseFor(1.2)
                // skips three ticks (1.2, 0.7, 0.2 remain positive).
                pauseTimeLeft -= stngs.timeStep;
                return;
            }

            stat.Change(stngs.changePerTick);
            if (!stngs.infinite)
                stngs.ticksLeft--;
        }

        IEnumerator TickTimer()
        {
            // With 3 ticks and a 1 s step, the changes come at 0, 1 and 2 seconds when the first
            // tick is immediate, and at 1, 2 and 3 seconds otherwise.
            if (stngs.firstTickImmediately)
                Tick();

            WaitForSeconds delay = new(stngs.timeStep);
            // The check comes before each wait, so a finite effect stops right after its last tick
            // and also ends once the stat is destroyed.
            while (!Finished && stat)
            {
                yield return delay;
                Tick();
            }
            Stop();
        }
    }
}

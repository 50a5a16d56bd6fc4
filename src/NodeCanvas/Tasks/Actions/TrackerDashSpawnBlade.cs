/*
 * Spawns spawnCount blades at positions along a row above the arena center. A dash effect plays at
 * a diagonal offset before each blade, and each blade is aimed at the agent's target. Positions
 * come from a pool of five, taken through TakeRandomAndRemove and refilled only when empty. The
 * pool survives between executions. The task stops spawning after spawnCount blades but does not
 * end itself.
 */
using System.Collections.Generic;
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
    public class TrackerDashSpawnBlade : ActionTask<Combatant>
    {
        public float height;
        public GameObject prefab;
        public GenericEffect dashFX;
        public BBParameter<float> timeBetweenSpawns;
        public BBParameter<int> spawnCount;
        private readonly float _fxToBladeDelay = 0.1f;

        private int _spawnCounter;
        private readonly List<Vector2> _validPositions = new List<Vector2>();
        private float _timeShouldSpawnFX;
        private float _timeShouldSpawnBlade;
        private Vector2 _bladePos;

        private void PopulateValidPos()
        {
            // The five pool points are the center and 50 or 100 units to either side, all raised
            // by height.
            Vector2 arenaCenter = agent.ArenaCenter.PlusY(height);
            
            _validPositions.Clear();

            _validPositions.Add(arenaCenter);

            for (int i = 0; i < 2; i++)
            {
                _validPositions.Add(arenaCenter.PlusX(50 * (i + 1)));
            }

            for (int i = 0; i < 2; i++)
            {
                _validPositions.Add(arenaCenter.PlusX(-50 * (i + 1)));
            }
        }

        protected override void OnExecute()
        {
            _spawnCounter = 0;
            _timeShouldSpawnFX = 0;
            // Both times start in the past, so the first effect and first blade fire on the same
            // update.
            _timeShouldSpawnBlade = _timeShouldSpawnFX + _fxToBladeDelay;
        }

        protected override void OnUpdate()
        {
            if (_spawnCounter >= spawnCount.value) return;

            void SpawnFX()
            {
                var arenaCenter = agent.ArenaCenter;

                if (_validPositions.Count == 0)
                {
                    PopulateValidPos();
                }
                
                _bladePos = _validPositions.TakeRandomAndRemove();
                    
                // The effect sits 100 units off diagonally: the vertical side alternates with the
                // spawn count and the horizontal side is random.
                int verOffset = _spawnCounter % 2 == 0 ? 100 : -100;
                int horOffset = Random.Range(0, 2) == 0 ? -100 : 100;

                var fxPos = _bladePos + new Vector2(horOffset, verOffset);
                
                // The single dashFX object is moved and replayed each time, not instantiated.
                dashFX.transform.position = fxPos;
                dashFX.transform.up = _bladePos - fxPos;
                dashFX.transform.localScale = dashFX.transform.localScale.WithX(Random.Range(0, 2) == 0 ? -1 : 1);
                
                dashFX.Play();

            }

            void SpawnBlade()
            {
                var blade = Object.Instantiate(prefab, _bladePos, Quaternion.identity);
                
                blade.transform.up = (Vector2)agent.TargetCenter.position - _bladePos;
                
                _spawnCounter++;
            }

            if (_timeShouldSpawnFX < Time.time)
            {
                _timeShouldSpawnFX = Time.time + timeBetweenSpawns.value;
                SpawnFX();
            }

            if (_timeShouldSpawnBlade < Time.time)
            {
                // Scheduling from the new effect time keeps each later blade 0.1 s after its
                // effect. With an interval of 1 at time 5, both fire at 5, the next effect after 6
                // and the next blade after 6.1.
                _timeShouldSpawnBlade = _timeShouldSpawnFX + _fxToBladeDelay;
                SpawnBlade();
            }
        }
    }
}

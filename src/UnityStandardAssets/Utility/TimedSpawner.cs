/*
 * Turns each listed GameObject on after its own delay, either right at Awake or later when
 * Activate is called. When activateOnAwake is off, Awake switches every target off so that it
 * waits. With aggroOnActivate, each enabled target that has a Combatant is pointed at the player
 * and plays its spawn effect.
 */
using System.Collections;
using System.Collections.Generic;
using Combat;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace UnityStandardAssets.Utility
{
    public class TimedSpawner : MonoBehaviour
    {
        public Entries entries = new Entries();
        public bool activateOnAwake = true;
        public bool aggroOnActivate = true;

        /// <summary>
        /// Each entry runs its own coroutine, so the delays count from the same call and are not
        /// chained: delays of 1 and 3 enable targets at 1 s and 3 s.
        /// </summary>
        public void Activate() {
            foreach (var element in entries.entries) {
                StartCoroutine(Activate(element));
            }
        }

        void Awake()
        {
            if(!activateOnAwake) {
                foreach (var element in entries.entries) {
                    element.target.SetActive(false);
                }
            } else Activate();
        }

        private IEnumerator Activate(Entry entry)
        {
            // WaitForSeconds uses scaled time, so a time scale of zero holds the spawn
            // indefinitely.
            yield return new WaitForSeconds(entry.delay);
            if (entry.target) entry.target.SetActive(true);

            if (aggroOnActivate) {
                var combatant = entry.target.GetComponent<Combatant>();
                if (combatant) {
                    combatant.TrySetTargetToPlayer();
                    combatant.PlaySpawnFX();
                }
            }
        }

        /// <summary>
        /// Turns the target off after the entry's delay.
        /// </summary>
        private IEnumerator Deactivate(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            if(entry.target) entry.target.SetActive(false);
        }

        private IEnumerator ReloadLevel(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            // Reloads, by path, the scene at index 0 among the currently loaded scenes.
            SceneManager.LoadScene(SceneManager.GetSceneAt(0).path);
        }

        [System.Serializable]
        public class Entries
        {
            public Entry[] entries;
        }


        [System.Serializable]
        public class Entry
        {
            public GameObject target;
            public float delay;
        }

    }
}

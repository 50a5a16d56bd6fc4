using System.Collections.Generic;
using UnityEngine;

namespace Zalvavia {
    /// <summary>
    /// Updates every begun tween once a frame until it is finalized. Its one instance is made on first use and kept
    /// across scene loads.
    /// </summary>
    public class TweenManager : MonoBehaviour {
        private static TweenManager _instance;
        private readonly List<ITween> _tweens = new List<ITween>();

        /// <summary>
        /// Adds the tween to the ones updated each frame; a tween added again is updated once a frame all the same.
        /// </summary>
        public static void AddTween(ITween tween) {
            if(_instance == null) {
                var go = new GameObject("TweenManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenManager>();
            }
            if(!_instance._tweens.Contains(tween)) {
                _instance._tweens.Add(tween);
            }
        }

        private void Update() {
            foreach(var tween in _tweens.ToArray()) {
                if(!tween.Finalized) {
                    tween.Update();
                }
            }
            _tweens.RemoveAll(t => t.Finalized);
        }
    }
}

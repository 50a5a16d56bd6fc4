/*
 * Holds a scene graph asset: scene entries with layout, bounds and portals, plus transitions that
 * each link an entrance in one scene to an entrance in another. FindMatchingTargetSceneAndEntrance
 * takes the active scene and an entrance name and finds where that entrance leads. It checks both
 * ends of each transition, so a link can be followed in either direction. Scene names compare
 * case-insensitively, while entrance names must match exactly. The first matching transition wins,
 * and no match logs an error and returns a pair of nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SceneGraph {
    [CreateAssetMenu]
    public class SceneCollection : ScriptableObject {
        [SerializeField]
        private List<SceneData> scenes = new List<SceneData>();

        [SerializeField] [ReadOnly] private List<SceneTransitionData> transitions = new List<SceneTransitionData>();
        [Header("Editor")] public Vector3 position;
        public Vector3 zoom;

        public List<SceneData> SceneDatas => scenes;
        public List<SceneTransitionData> SceneTransitions => transitions;

        public (string scene, string entrance) FindMatchingTargetSceneAndEntrance(string entrance)
        {
            var activeSceneName =  SceneManager.GetActiveScene().name;
            foreach (var sceneTransitionData in transitions) {
                // When the active scene is SceneA but EntranceA differs, the loop moves to the
                // next transition without checking the B side. A transition that joins a scene to
                // itself is therefore only followed from its A entrance.
                if (sceneTransitionData.SceneA.Equals(activeSceneName, StringComparison.InvariantCultureIgnoreCase)) {
                    if (sceneTransitionData.EntranceA != entrance) continue;
                    return (sceneTransitionData.SceneB, sceneTransitionData.EntranceB);
                }

                if (sceneTransitionData.SceneB.Equals(activeSceneName, StringComparison.InvariantCultureIgnoreCase)) {
                    if (sceneTransitionData.EntranceB == entrance) {
                        return (sceneTransitionData.SceneA, sceneTransitionData.EntranceA);
                    }
                }
            }

            Debug.LogError("Couldn't find scene connection from \"" + activeSceneName + "\" entrance \"" + entrance +
                           "\". Something went really wrong.");
            return (null, null);
        }
    }

    [Serializable]
    public class SceneTransitionData {
        [SerializeField]
        private string sceneA;

        [SerializeField]
        private string sceneB;

        [SerializeField]
        private string entranceA;

        [SerializeField]
        private string entranceB;

        public string SceneA {
            get => sceneA;
            set => sceneA = value;
        }

        public string SceneB {
            get => sceneB;
            set => sceneB = value;
        }

        public string EntranceA {
            get => entranceA;
            set => entranceA = value;
        }

        public string EntranceB {
            get => entranceB;
            set => entranceB = value;
        }
    }

    [Serializable]
    public class SceneData {
        [HideInInspector]
        public string name;

        public string regionID;

        [HideInInspector]
        public Rect position;

        /// <summary>
        /// A new GUID is made when the object is constructed. Because the field is serialized, the
        /// saved value replaces it on load, so the ID stays the same across sessions.
        /// </summary>
        [SerializeField] [HideInInspector] private string guid = Guid.NewGuid().ToString();

        [HideInInspector]
        public List<PortalData> portals = new List<PortalData>();
        public string GUID => guid;

        [HideInInspector]
        public Vector2 boundTL = -Vector2.one;

        [HideInInspector]
        public Vector2 boundBR = Vector2.one;

        [HideInInspector]
        public Sprite screenshot;

        [HideInInspector]
        public Bounds bounds;

        public List<PortalData> Portals => portals;
    }

    [Serializable]
    public class PortalData {
        [ReadOnly]
        [SerializeField]
        private string name;

        [ReadOnly]
        [SerializeField]
        private Vector3 portalPosition;

        public string UniqueID => uniqueID;

        public string Name {
            get => name;
            set => name = value;
        }

        public Vector3 PortalPosition {
            get => portalPosition;
            set => portalPosition = value;
        }

        /// <summary>
        /// Like SceneData's guid, this is generated on construction and then kept through
        /// serialization.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        private string uniqueID = Guid.NewGuid().ToString();
    }
}

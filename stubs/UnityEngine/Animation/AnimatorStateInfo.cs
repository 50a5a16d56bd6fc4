// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): what an Animator reports of the state it plays.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int _layer;

        internal AnimatorStateInfo(int shortNameHash, int layer, float normalizedTime, float length, float speed, bool loop)
        {
            this.shortNameHash = shortNameHash;
            _layer = layer;
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.speed = speed;
            this.loop = loop;
        }

        public int shortNameHash { get; }

        /// <summary>Hash of "Layer name.State name"; known only when the state was played by its name.</summary>
        public int fullPathHash => Animator.FullPathHash(_layer, shortNameHash);

        public int nameHash => fullPathHash;

        public float normalizedTime { get; }

        public float length { get; }

        public float speed { get; }

        public float speedMultiplier => 1f;

        public bool loop { get; }

        public int tagHash => 0;

        /// <summary>True for the state's own name and for its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortNameHash || hash == fullPathHash;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }
}

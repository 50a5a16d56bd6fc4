/*
 * Plays one of two clips on an AdvancedAnimationEffect and sets its interrupt and unparent frames.
 * On stop, it tries to interrupt the effect and sets the cleanup frame. The action never calls
 * EndAction itself, so it runs until the graph stops it.
 */
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("FX")]
    [Name("Play Animation Effect")]
    [Description("-1 all to never interrupt, cleanup on end, and never unparent")]
    public class PlayAnimation : NodeCanvas.Framework.ActionTask<AdvancedAnimationEffect>
    {
        [RequiredField]
        public NodeCanvas.Framework.BBParameter<AnimationClip> clip;

        public int interruptableUntilFrame = 1;
        public int minCleanupFrame = 2;
        public int unparentFrame = -1;
        
        public bool useAltClip;
        [ShowIf("useAltClip", 1)]
        public NodeCanvas.Framework.BBParameter<AnimationClip> altClip;
        [ShowIf("useAltClip", 1)]
        public NodeCanvas.Framework.BBParameter<bool> altCondition;

        /// <summary>
        /// Returning null reports a successful init to NodeCanvas.
        /// </summary>
        protected override string OnInit()
        {
            return null;
        }

        protected override string info
        {
            get { return "Play anim \"" + (clip.isNoneOrNull ? "NULL" : clip.value.name) + "\""; }
        }

        protected override void OnExecute()
        {
            // The alternate clip is chosen only when useAltClip is on and altCondition is true at
            // execute time.
            var val = useAltClip && altCondition.value ? altClip : clip;
            
            // With no clip, this returns before the frame settings, but stop still calls
            // TryInterrupt and SetCleanupFrame.
            if (val.isNoneOrNull) return;

            // A failed Play is only logged; the interrupt and unparent frames are still applied
            // afterward.
            if (!agent.Play(val.value))
            {
                Debug.LogError("Animation was not initiated: " + val.value.name);
            }

            agent.SetInterruptFrame(interruptableUntilFrame);
            agent.SetUnparentFrame(unparentFrame);
        }

        protected override void OnStop()
        {
            agent.TryInterrupt();
            agent.SetCleanupFrame(minCleanupFrame);
        }
    }
}

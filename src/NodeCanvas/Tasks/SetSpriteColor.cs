/*
 * Sets a sprite's color in one of three ways: once and finishing at once, held for the life of the
 * action, or flashing between the original color and the target. The original color is captured on
 * execute. OnStop restores it when revertOnStop is set and stops any flash tweens.
 */
using UnityEngine;

using NodeCanvas.Framework;
using UltEvents;
using ParadoxNotion.Design;

using Zalvavia;

namespace NodeCanvas.Tasks
{
	[Category("FX")]
	public class SetSpriteColor : ActionTask<SpriteRenderer> 
	{

		[RequiredField]
		public Color color;
		public bool finishOnExecute;
		[ShowIf("finishOnExecute", 0)]
		public bool revertOnStop;
		[ShowIf("finishOnExecute", 0)]
		public bool doFlash;
		[ShowIf("doFlash", 1)]
		public float flashesPerSecond = 3;

		private Color _originalCol;
		private Tween<float> _rFlashTween, _gFlashTween, _bFlashTween, _aFlashTween;

		protected override void OnExecute()
		{
			_originalCol = agent.color;

			// When flashing, the color is left for the tweens to drive rather than set directly.
			if(!doFlash || finishOnExecute){
				agent.color = color;
			}

			if(finishOnExecute){
				EndAction();
			}
			else{
				if(doFlash){
					// Each channel ping-pongs over 1 / flashesPerSecond seconds, so 3 gives about
					// 0.33 s per leg. R, G, B and alpha get separate tweens started together.
					float _duration = 1f / flashesPerSecond;

					_rFlashTween = Tween.From(_originalCol.r).To(color.r).ForTime(_duration).WithType(TweenType.PingPong).Repeat(0);
					_gFlashTween = Tween.From(_originalCol.g).To(color.g).ForTime(_duration).WithType(TweenType.PingPong).Repeat(0);
					_bFlashTween = Tween.From(_originalCol.b).To(color.b).ForTime(_duration).WithType(TweenType.PingPong).Repeat(0);
					_aFlashTween = Tween.From(_originalCol.a).To(color.a).ForTime(_duration).WithType(TweenType.PingPong).Repeat(0);

					agent.TweenR(_rFlashTween);
					agent.TweenG(_gFlashTween);
					agent.TweenB(_bFlashTween);
					agent.TweenAlpha(_aFlashTween);
				}
			}
		}

		protected override void OnStop()
		{
			if(!finishOnExecute){
				if(revertOnStop){
					agent.color = _originalCol;
					// The restore then forces alpha to 1, whatever alpha was captured.
					agent.color = agent.color.WithA(1);
				}

				// Checking the red tween covers all four, since they are created together.
				if(doFlash && _rFlashTween != null) {
					_rFlashTween.Stop();
					_gFlashTween.Stop();
					_bFlashTween.Stop();
					_aFlashTween.Stop();
				}
			}
		}

		protected override string info
		{
			get { 
				try {
					return "Set color of <b>" + agent.name + "</b>";
				}
				catch {
					return "Set color of <color=\"red\">NULL</color>";
				}
			}
		}

	}

}

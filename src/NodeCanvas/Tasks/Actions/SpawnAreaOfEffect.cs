/*
 * Spawns an area of effect at origin, or at the agent when origin is unset, optionally mirrored
 * when the agent faces left. It is then wired to the agent's Combatant before overlap detection
 * starts. Combatant and Flippable are cached once in OnInit.
 */
using Combat;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;


namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
    public class SpawnAreaOfEffect : ActionTask<Transform>
    {
        [RequiredField] public BBParameter<AreaOfEffect> areaOfEffect;
        public BBParameter<Transform> origin;
        public bool flipToFacing;

        private Combatant _combatant;
        private Flippable _flippable;
        
        protected override string OnInit()
        {
            _combatant = agent.GetComponent<Combatant>();
            _flippable = agent.GetComponent<Flippable>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            Do();
            EndAction();
        }

        private void Do()
        {
            Vector2 sourcePos = origin.isNull ? (Vector2) agent.position : (Vector2) origin.value.position;
            var aoe = Instantiate(areaOfEffect.value, sourcePos, Quaternion.identity);

            if (flipToFacing && _flippable && !_flippable.FacingRight)
            {
                // Negates the existing x scale, so the prefab's own scale is mirrored rather than
                // replaced.
                aoe.transform.localScale = aoe.transform.localScale.WithX(-aoe.transform.localScale.x);
            }

            // Without a Combatant on the agent, hit dealer, faction and source are left unset and
            // BeginOverlapDetection is not called here.
            if (_combatant)
            {
                aoe.SetHitDealer(_combatant);
                aoe.Faction = _combatant.Faction;
                aoe.Hit.Source = _combatant ? _combatant.Center : agent;
                aoe.BeginOverlapDetection();
            }
        }
    }
}

/*
 * Fires a projectile from the agent toward a random spot on the ground inside a shrunken,
 * camera-shifted screen rect, and raises "ReadyToTeleport" once the projectile arrives. Do picks
 * the spot by sampling random points and passing each one to IsSuitableTpTarget, which both
 * filters the point and snaps an accepted one down to the ground it hits. The fields _tpTarget,
 * _screenRect and _projInstance carry that state between these methods and the callbacks. The
 * action keeps running after OnExecute and ends only in OnReachTarget; OnStop destroys the
 * projectile if the action is stopped first.
 */
using System;
using Cinemachine;
using Combat;
using Zalvavia.Input;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Random = UnityEngine.Random;


namespace NodeCanvas.Tasks.Actions
{
    [Category("Combat")]
    public class ProjectedTeleport : ActionTask<Combatant>
    {
        /// <summary>
        /// Used as a minimum distance the ground point must keep from agent.TargetCenter;
        /// IsSuitableTpTarget lowers it by 2 per try.
        /// </summary>
        public int teleportMaxProximityToPlayer = 140;
        public int minDistanceFromEdgeOfScreen = 15;
        public int minCeilingHeight = 30;
        /// <summary>
        /// Minimum distance from agent.Position, lowered by 1 per try.
        /// </summary>
        public int minDistanceFromPreviousPosition = 80;
        public BBParameter<ProjectileBase> projectile;
        [BlackboardOnly] public BBParameter<Vector2> writeTpPos;
        
        
        private Vector2 _tpTarget;
        private Rect _screenRect;
        /// <summary>
        /// Set in Do and nulled after the projectile is destroyed, so OnStop can tell whether one
        /// is still alive.
        /// </summary>
        private ProjectileBase _projInstance;

        protected override void OnExecute()
        {
            Do(projectile.value);
        }

        private void DrawRect(Rect rect)
        {
            Vector3 topLeft = new Vector3(rect.xMin, rect.yMax);
            Vector3 topRight = new Vector3(rect.xMax, rect.yMax);
            Vector3 botRight = new Vector3(rect.xMax, rect.yMin);
            Vector3 botLeft = new Vector3(rect.xMin, rect.yMin);

            ZalvaviaDebug.DrawLine(topLeft, topRight, Color.green, 3);
            ZalvaviaDebug.DrawLine(topRight, botRight, Color.green, 3);
            ZalvaviaDebug.DrawLine(botRight, botLeft, Color.green, 3);
            ZalvaviaDebug.DrawLine(botLeft, topLeft, Color.green, 3);
        }

        private void Do(ProjectileBase prefab)
        {
            Vector2 sourcePos = agent.Position;
            var projInstance = Instantiate(prefab, sourcePos, Quaternion.identity);
            
            
            
            // Target, speed and the reach callback all use the ProjectileBase found in the spawned
            // hierarchy rather than the reference Instantiate returned.
            _projInstance = projInstance.GetComponentInChildren<ProjectileBase>();
            
            // Replaces the x scale with the agent's facing direction value.
            _projInstance.transform.localScale = _projInstance.transform.localScale.WithX(agent.Flippable.FacingDirection);
            
            
            //determine the random target for the TP
            
            _screenRect = ScreenUtility.ScreenRectWorldSpace;
            // Insets the rect unevenly; with the default 15 this gives xMin +15, xMax -15, yMin -5
            // (15-20) and yMax -25 (15+10).
            _screenRect.xMin += minDistanceFromEdgeOfScreen;
            _screenRect.yMin += minDistanceFromEdgeOfScreen - 20;
            _screenRect.xMax -= minDistanceFromEdgeOfScreen;
            _screenRect.yMax -= minDistanceFromEdgeOfScreen + 10;

            // Shifts the whole rect along the smoothed camera velocity, weighted 12 on x and 3 on
            // y.
            Vector2 smoothCameraVelocity = ScreenUtility.SmoothCameraVelocity.MulX(12).MulY(3);
            _screenRect.xMin += smoothCameraVelocity.x;
            _screenRect.yMin += smoothCameraVelocity.y;
            _screenRect.xMax += smoothCameraVelocity.x;
            _screenRect.yMax += smoothCameraVelocity.y;

            DrawRect(_screenRect);
            int tries = 0;
            do
            {
                // Samples are checked with tries 1 through 51. On the next pass the loop gives up,
                // targets the agent's own position and raises "ReadyToTeleport" at once, and the
                // projectile is still fired at that position below.
                if (tries > 50)
                {
                    _tpTarget = sourcePos;
                    SendEvent("ReadyToTeleport");
                    break;
                }
                // IsSuitableTpTarget reads _tpTarget and replaces it with the ground hit when it
                // accepts, so after the loop _tpTarget is either a snapped ground point or
                // sourcePos.
                _tpTarget = RandomInsideRect(_screenRect);
                ZalvaviaDebug.DrawX(_tpTarget, 5, Color.cyan, .5f);
                tries++;
            } while (!IsSuitableTpTarget(_tpTarget, tries));
            
            
            ///calculate speed and directional vector of proj
            
            var dirVector = _tpTarget - sourcePos;
            var unitDirVector = dirVector.normalized;
            // Speed scales only beyond 200 units: a 500-unit trip gives a factor of 2.5, and any
            // trip of 200 or less keeps 1.
            float speedFactorPerDistance = Mathf.Max(1, dirVector.magnitude / 200f);
            
            _projInstance.SetDirection(unitDirVector, 0);
            _projInstance.SetTarget( _tpTarget );
            // Written before the projectile arrives, so the blackboard holds the destination
            // during the flight.
            writeTpPos.value = _tpTarget;
        
            var caster = agent.GetComponent<Combatant>();
            _projInstance.Source = caster ? caster.Center : agent.transform;
        
            _projInstance.InitialSpeed = new MinMaxRange(_projInstance.InitialSpeed.rangeStart * speedFactorPerDistance, _projInstance.InitialSpeed.rangeEnd * speedFactorPerDistance);
        
            _projInstance.Activate();
            _projInstance.onReachTarget += OnReachTarget;
        }

        private void OnReachTarget()
        {
            // Runs when the projectile reaches _tpTarget. It stops the projectile, detaches this
            // handler and destroys it, then signals the graph and ends the action.
            _projInstance.DeactivateAndOverrideVelocity();
            _projInstance.onReachTarget -= OnReachTarget;
            Destroy(_projInstance.gameObject);
            _projInstance = null;
            SendEvent("ReadyToTeleport");
            EndAction();
        }

        protected override void OnStop()
        {
            if (_projInstance == null) return;
            _projInstance.onReachTarget -= OnReachTarget;
            Destroy(_projInstance.gameObject);
            _projInstance = null;
        }


        private bool IsSuitableTpTarget(Vector2 randomPos, int currentTry)
        {
            var defaultLayer = 1 << LayerMask.NameToLayer("Default");

            if (Physics2D.OverlapPoint(randomPos, defaultLayer))
            {
                return false;
            }
            
            // Searches up to 250 units below the sample; with no ground hit there is nowhere to
            // stand.
            var ray = Physics2D.Raycast(_tpTarget, Vector2.down, 250, defaultLayer);

            if (!ray)
            {
                return false;
            }

            var rayTarget = ray.point;

            // Casts from 1 unit above the hit for minCeilingHeight-1 units, so the clear height
            // measured from the ground is minCeilingHeight.
            if (Physics2D.Raycast(rayTarget.PlusY(1), Vector2.up, minCeilingHeight-1, defaultLayer))
            {
                return false;
            }
            
            if (!_screenRect.Contains(rayTarget))
            {
                return false;
            }

            // With 140, the required gap is 138 on try 1, 100 on try 20 and 38 on try 51.
            if (Vector2.Distance(agent.TargetCenter.position, rayTarget) < teleportMaxProximityToPlayer - currentTry * 2)
            {
                return false;
            }

            // An unobstructed line from the agent's Center is required only on tries 1 through 34.
            if (currentTry < 35)
            {
                Vector2 raycastDirection = _tpTarget - (Vector2)agent.Center.position;
                if (Physics2D.Raycast(agent.Center.position, raycastDirection, raycastDirection.magnitude, defaultLayer))
                {
                    return false;
                }
            }

            if (Vector2.Distance(agent.Position, rayTarget) < minDistanceFromPreviousPosition - currentTry)
            {
                return false;
            }
            
            var triggerLayer = 1 << LayerMask.NameToLayer("Trigger");
            // Probes the Trigger layer at the ground point and at 5 and 10 units above it; only
            // the first collider found is checked for a Hazard.
            Collider2D checkOnEnemy = Physics2D.OverlapPoint(rayTarget, triggerLayer);
            if (!checkOnEnemy)
            {
                checkOnEnemy = Physics2D.OverlapPoint(rayTarget.PlusY(5), triggerLayer);
            }
            if (!checkOnEnemy)
            {
                checkOnEnemy = Physics2D.OverlapPoint(rayTarget.PlusY(10), triggerLayer);
            }

            if (checkOnEnemy && checkOnEnemy.GetComponent<Hazard>())
            {
                return false;
            }

            _tpTarget = rayTarget;
            return true;
        }
        
        Vector2 RandomInsideRect(Rect rect){
            return new Vector2(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
        }

        /// <summary>
        /// Draws the proximity radius around the agent's Center in the editor.
        /// </summary>
        public override void OnDrawGizmosSelected()
        {
            if (agent != null)
                Gizmos.DrawWireSphere(agent.Center.position, teleportMaxProximityToPlayer);
        }
    }
}

/*
 * Moves the agent straight to a random spot on the ground inside a shrunken, camera-shifted screen
 * rect and ends the action in the same call. Do samples points until IsSuitableTpTarget accepts
 * one; that method also snaps the point to the ground below through the shared _tpTarget field. If
 * no sample is accepted, the agent's current position is used. The result is written to the
 * blackboard before the agent is moved.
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
    public class RandomTeleport : ActionTask<Combatant>
    {
        /// <summary>
        /// Used as the minimum distance from agent.TargetCenter, lowered by 2 per try.
        /// </summary>
        public int teleportMaxProximityToPlayer = 120;
        public int minDistanceFromEdgeOfScreen = 20;
        public int minCeilingHeight = 30;
        public int minDistanceFromPreviousPosition = 80;
        [BlackboardOnly] public BBParameter<Vector2> writeTpPos;
        
        
        private Vector2 _tpTarget;
        private Rect _screenRect;

        protected override void OnExecute()
        {
            Do();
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

        private void Do()
        {
            Vector2 sourcePos = agent.Position;
            
            //determine the random target for the TP
            
            _screenRect = ScreenUtility.ScreenRectWorldSpace;
            // With the default 20 this gives xMin +20, xMax -20, yMin unchanged (20-20) and yMax
            // -30 (20+10).
            _screenRect.xMin += minDistanceFromEdgeOfScreen;
            _screenRect.yMin += minDistanceFromEdgeOfScreen - 20;
            _screenRect.xMax -= minDistanceFromEdgeOfScreen;
            _screenRect.yMax -= minDistanceFromEdgeOfScreen + 10;

            // Shifts the rect along the smoothed camera velocity, weighted 12 on x and 3 on y.
            Vector2 smoothCameraVelocity = ScreenUtility.SmoothCameraVelocity.MulX(12).MulY(3);
            _screenRect.xMin += smoothCameraVelocity.x;
            _screenRect.yMin += smoothCameraVelocity.y;
            _screenRect.xMax += smoothCameraVelocity.x;
            _screenRect.yMax += smoothCameraVelocity.y;

            DrawRect(_screenRect);
            int tries = 0;
            do
            {
                // Samples are checked with tries 1 through 71. After that the target is sourcePos,
                // so SetPosition leaves the agent where it is.
                if (tries > 70)
                {
                    _tpTarget = sourcePos;
                    break;
                }
                _tpTarget = RandomInsideRect(_screenRect);
                tries++;
            } while (!IsSuitableTpTarget(_tpTarget, tries));

            writeTpPos.value = _tpTarget;

            agent.SetPosition(_tpTarget);
            
            EndAction();
        }


        private bool IsSuitableTpTarget(Vector2 randomPos, int currentTry)
        {
            var defaultLayer = 1 << LayerMask.NameToLayer("Default");

            if (Physics2D.OverlapPoint(randomPos, defaultLayer))
            {
                return false;
            }
            
            // Uses _tpTarget, which Do has just set to the same point as randomPos.
            var ray = Physics2D.Raycast(_tpTarget, Vector2.down, 250, defaultLayer);

            if (!ray)
            {
                return false;
            }

            var rayTarget = ray.point;

            // Casts from 1 unit above the hit for minCeilingHeight-1 units, so the clearance is
            // measured from the ground.
            if (Physics2D.Raycast(rayTarget.PlusY(1), Vector2.up, minCeilingHeight-1, defaultLayer))
            {
                return false;
            }
            
            if (!_screenRect.Contains(rayTarget))
            {
                return false;
            }

            // With 120, the required gap is 118 on try 1 and 0 from try 60 on, after which this
            // test can no longer reject.
            if (Vector2.Distance(agent.TargetCenter.position, rayTarget) < teleportMaxProximityToPlayer - currentTry * 2)
            {
                return false;
            }

            // An unobstructed line from the agent's Center to the raw sample is required only on
            // tries 1 through 64.
            if (currentTry < 65)
            {
                Vector2 raycastDirection = _tpTarget - (Vector2)agent.Center.position;
                if (Physics2D.Raycast(agent.Center.position, raycastDirection, raycastDirection.magnitude, defaultLayer))
                {
                    return false;
                }
            }

            // The required distance drops from 79 on try 1 to 9 on try 71.
            if (Vector2.Distance(agent.Position, rayTarget) < minDistanceFromPreviousPosition - currentTry)
            {
                return false;
            }
            
            var triggerLayer = 1 << LayerMask.NameToLayer("Trigger");
            // Probes at the ground point and 5 and 10 units above it; only the first collider
            // found is tested for a Hazard.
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

            // The accepted target becomes the ground hit, which Do then passes to SetPosition.
            _tpTarget = rayTarget;
            return true;
        }
        
        Vector2 RandomInsideRect(Rect rect){
            return new Vector2(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
        }
    }
}

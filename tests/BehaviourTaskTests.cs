/*
 * Tests single behaviour-graph conditions and actions by wrapping each in a tiny FSM built in
 * code. Graph makes the named states, the test adds a transition condition or state actions, and
 * Run puts the graph on an FSMOwner, seeds its blackboard and steps one frame so the graph starts.
 * Enemies come from CombatTests.MakeEnemy inside Engine.Build, and hits go through Hit.Apply from
 * a fresh attacker object. Each test then steps frames and reads either the current state's name
 * or a blackboard variable the task wrote.
 */
using System.Collections.Generic;
using System.Linq;
using Combat;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks;
using NodeCanvas.Tasks.Actions;
using NUnit.Framework;
using ParadoxNotion;
using StandIn;
using UnityEngine;
using Zalvavia.Physics;

namespace Game.Tests
{
    /// <summary>
    /// The conditions and actions of the behaviour graphs, each run by an FSMOwner whose graph is built by code as
    /// the enemies' graphs are: conditions on the transitions, actions in the states. The LevelManager with its
    /// player and the rune inventory are there (inactive) for the lookups of the hits.
    /// </summary>
    public class BehaviourTaskTests : ProfileFixture
    {
        protected override int Slot => 73;

        [SetUp]
        public void SetUp()
        {
            // The level player and the inventory are built together because a hit looks them up
            // when it lands.
            Engine.Build(() =>
            {
                InactiveLevelPlayer();
                new GameObject("Artifacts").AddComponent<ArtifactInventory>();
            });
            Engine.Step(1);
        }

        /// <summary>An FSM with the states named, the first the start state.</summary>
        private static (FSM fsm, ActionState[] states) Graph(params string[] names)
        {
            var fsm = new FSM { name = "Test" };
            // ToArray runs AddState at once and in the given order; a lazy sequence would add the
            // states again each time it was enumerated.
            return (fsm, names.Select(n => fsm.AddState(n)).ToArray());
        }

        /// <summary>The graph run by an FSMOwner on the object (with a blackboard holding the variables given).</summary>
        private static FSMOwner Run(GameObject go, FSM fsm, params (string name, object value)[] variables)
        {
            // MakeEnemy already adds an FSMOwner, so an existing one is reused rather than a
            // second added.
            var owner = go.GetComponent<FSMOwner>();
            if (!owner)
            {
                owner = go.AddComponent<FSMOwner>();
            }
            owner.graph = fsm;
            // Variables go on the blackboard after the graph is assigned and before the first
            // step, so the tasks find them when the graph starts.
            foreach (var (name, value) in variables)
            {
                owner.blackboard.AddVariable(name, value);
            }
            // The frame starts the graph, so a start-state action has already run once when Run
            // returns.
            Engine.Step(1);
            return owner;
        }

        /// <summary>
        /// The current state is cast to FSMState to read its name.
        /// </summary>
        private static string State(FSMOwner owner) => ((FSMState)owner.GetCurrentState()).name;

        private static Combatant Enemy(string name, int health = 10, float x = 0)
        {
            Combatant enemy = null;
            Engine.Build(() =>
            {
                // A poise of 50 keeps the few points these hits take from ever emptying it.
                enemy = CombatTests.MakeEnemy(name, health, poise: 50);
                enemy.transform.position = new Vector3(x, 0, 0);
            });
            return enemy;
        }

        private static void Strike(Combatant target, int damage)
        {
            // Three frames between hits get past the target's grace period, as in CombatTests.
            Engine.Step(3);
            var attacker = new GameObject("Attacker").transform;
            var hit = new GameObject("Hit").AddComponent<Hit>();
            hit.damage = damage;
            hit.knockback = Vector2.zero;
            hit.Apply(attacker, attacker, target);
        }

        [Test]
        public void CheckHPPercentageHoldsOnceHealthFallsToTheFraction()
        {
            var boss = Enemy("Boss");
            var (fsm, s) = Graph("Fight", "Enraged");
            // The boss has 10 health: after 4 damage it is at 6/10, above one half; the fifth
            // point leaves 5/10, which meets LessOrEqualTo 0.5.
            fsm.AddTransition(s[0], s[1], new CheckHPPercentage
            {
                valueA = boss, checkType = CompareMethod.LessOrEqualTo, valueB = .5f
            });
            var owner = Run(boss.gameObject, fsm);

            Strike(boss, 4);
            // One frame lets the FSM evaluate the transition after the hit.
            Engine.Step(1);
            Assert.AreEqual("Fight", State(owner));
            Strike(boss, 1);
            Engine.Step(1);
            Assert.AreEqual("Enraged", State(owner));
        }

        [Test]
        public void CheckTimePassedSinceWithResetRepeatsEveryDifference()
        {
            var (fsm, s) = Graph("Wait", "Cast");
            // setToCurrentIfTrue writes the current time into LastCast when the check passes, so
            // the next pass comes one difference later.
            fsm.AddTransition(s[0], s[1], new CheckTimePassedSince
            {
                origin = { name = "LastCast" }, difference = 1f, setToCurrentIfTrue = true
            });
            // The finish transition sends Cast back to Wait as soon as its actions are done, so
            // Cast shows for a single frame each time.
            fsm.AddFinishTransition(s[1], s[0]);
            var owner = Run(new GameObject("Caster"), fsm, ("LastCast", 0f));

            var casts = new List<float>();
            // Running to 3.5 s gives passes just after 1, 2 and 3 s, so three entries.
            while (Time.time < 3.5f)
            {
                Engine.Step(1);
                if (State(owner) == "Cast")
                {
                    casts.Add(Time.time);
                }
            }

            Assert.AreEqual(3, casts.Count);
            Assert.That(casts[0], Is.GreaterThan(1f));
            // The gap between passes is a little over one second, never a full frame-count drift
            // beyond 0.1 s.
            Assert.That(casts[1] - casts[0], Is.GreaterThan(1f).And.LessThan(1.1f));
            // After the last pass LastCast holds the very time recorded for it.
            Assert.AreEqual(casts[2], ((Blackboard)owner.blackboard).GetVariableValue<float>("LastCast"));
        }

        [Test]
        public void CheckCombatantDeadHoldsOnceEnoughOfThemAreDead()
        {
            var wave = new List<Combatant> { Enemy("A", 2, x: 0), Enemy("B", 2, x: 100), Enemy("C", 2, x: 200) };
            var (fsm, s) = Graph("Fighting", "Cleared");
            // Two of the three must be dead.
            fsm.AddTransition(s[0], s[1], new CheckCombatantDead { combatants = wave, sufficientCount = 2 });
            var owner = Run(new GameObject("Arena"), fsm);

            Strike(wave[0], 2);
            Engine.Step(1);
            // One death is not enough.
            Assert.AreEqual("Fighting", State(owner));
            Strike(wave[2], 2);
            Engine.Step(1);
            Assert.AreEqual("Cleared", State(owner));
        }

        [Test]
        public void FaceTargetWithRepeatKeepsTurningToAMovingTarget()
        {
            var enemy = Enemy("Enemy");
            var target = new GameObject("Target");
            target.transform.position = new Vector3(-50, 0, 0);
            var (fsm, s) = Graph("Chase");
            s[0].AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.GameObject, target = { name = "Target" }, repeat = true });
            Run(enemy.gameObject, fsm, ("Target", target));
            // The target starts 50 units to the left, so the enemy faces -1.
            Assert.AreEqual(-1, enemy.Flippable.FacingDirection);

            target.transform.position = new Vector3(50, 0, 0);
            Engine.Step(1);
            // With repeat the action keeps running, so moving the target to the right turns the
            // enemy within a frame.
            Assert.AreEqual(1, enemy.Flippable.FacingDirection);
        }

        [Test]
        public void AddForceRelativeToFacingPushesTheWayTheAgentFaces()
        {
            var enemy = Enemy("Enemy");
            var (fsm, s) = Graph("Walk");
            s[0].AddAction(new FaceTarget { mode = FaceTarget.FaceTargetMode.Direction, direction = -1 });
            // The force is along +x, but relativeToFacedDirection turns it to the enemy's facing
            // of -1.
            s[0].AddAction(new AddForce { forceX = 600f, forceY = 0f, relativeToFacedDirection = true });
            Run(enemy.gameObject, fsm);

            Engine.Step(20);
            // After 20 frames the enemy has moved more than 5 units left.
            Assert.That(enemy.transform.position.x, Is.LessThan(-5f));
        }

        [Test]
        public void GetRandomPointInCirclePicksPointsAllOverTheDisc()
        {
            var center = new GameObject("Center").transform;
            center.position = new Vector3(100, 40, 0);
            var (fsm, s) = Graph("Roam");
            // With repeat a new point is written to Point every frame.
            s[0].AddAction(new GetRandomPointInCircle { center = center, radius = 30, saveResult = { name = "Point" }, repeat = true });
            var owner = Run(new GameObject("Wisp"), fsm);

            var distances = new List<float>();
            for (int i = 0; i < 60; i++)
            {
                Engine.Step(1);
                var point = ((Blackboard)owner.blackboard).GetVariableValue<Vector2>("Point");
                distances.Add(Vector2.Distance(point, center.position));
            }

            // The small tolerance covers float rounding on the radius.
            Assert.That(distances, Has.All.LessThanOrEqualTo(30.001f));
            // Points both inside and outside half the radius show the picks spread over the disc,
            // not only its rim or centre.
            Assert.That(distances, Has.Some.LessThan(15f).And.Some.GreaterThan(15f));
        }

        [Test]
        public void SpawnEnemySummonsOnTheCircleEdgeAsArenaEnemiesOfTheAgent()
        {
            var summoner = Enemy("Summoner");
            Combatant prefab = null;
            Engine.Build(() =>
            {
                prefab = CombatTests.MakeEnemy("Imp", health: 3, poise: 5);
                // The summoned imps are copies of this prefab.
                Engine.MakePrefab(prefab.gameObject);
            });
            var (fsm, s) = Graph("Summon");
            s[0].AddAction(new SpawnEnemy
            {
                enemyPrefab = prefab, targetPos = new Vector2(200, 0), randomOnCircleEdge = true, radius = 40, count = 3
            });
            Run(summoner.gameObject, fsm);

            var imps = Object.FindObjectsOfType<Combatant>().Where(c => c.name.StartsWith("Imp")).ToArray();
            // The summoner counts the three it summoned.
            Assert.AreEqual((3, 3), (imps.Length, summoner.SummonCount));
            foreach (var imp in imps)
            {
                // Each imp lies on the circle of radius 40 around (200, 0), within 0.01.
                Assert.AreEqual(40f, Vector2.Distance(imp.transform.position, new Vector2(200, 0)), .01f);
                // Summoned imps are arena enemies and drop no money.
                Assert.AreEqual((true, false), (imp.IsArenaEnemy, imp.CanDropMoney));
            }
        }

        [Test]
        public void InstantiateGameObjectMirrorsTheOffsetOfASpotBeyondTheArena()
        {
            var spark = new GameObject("Spark");
            var (fsm, s) = Graph("Cast");
            // Two actions in one state. Target 30 plus offset 20 is 50, inside the 100 limit.
            // Target 90 plus 20 would be 110, beyond it, so the offset is mirrored to give 90 - 20
            // = 70.
            foreach (var (x, saveAs) in new[] { (30f, "Inside"), (90f, "Beyond") })
            {
                s[0].AddAction(new InstantiateGameObject
                {
                    agentIsOverride = true, overrideAgent = spark, targetVector = new Vector2(x, 0), offset = new Vector2(20, 0),
                    limitWithinArena = true, arenaCenterVector = Vector2.zero, maxDistanceFromCenter = 100,
                    saveAs = { name = saveAs }
                });
            }
            // Run's frame executes both actions once before the blackboard is read.
            var owner = Run(new GameObject("Caster"), fsm);

            var board = (Blackboard)owner.blackboard;
            Assert.AreEqual(50f, board.GetVariableValue<GameObject>("Inside").transform.position.x, 1e-3);
            Assert.AreEqual(70f, board.GetVariableValue<GameObject>("Beyond").transform.position.x, 1e-3);
        }
    }
}

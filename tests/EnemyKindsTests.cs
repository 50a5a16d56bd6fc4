/*
 * Starts the level holding the enemy kinds through ProfileFixture, places the player at a set
 * offset from each enemy's constant position, and drives it with Program.Run input scripts. Each
 * test then checks health, positions, summon counts and currency against the game's constants.
 * Enemies are looked up by scene name through Enemy, which throws if the name is missing.
 */
using Combat;
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The enemy kinds in the level, each met as the level places it, with the player put near it: the guardian turns
    /// a frontal swing back and takes one from behind, the floating enemy keeps its height and shoots, and dies to
    /// swings from a jump, its coins flying to the player; the alchemist's potion summons an enemy, the exploding one
    /// bursts, and the boss uses its moves and dies, dropping its money.
    /// </summary>
    public class EnemyKindsTests : ProfileFixture
    {
        protected override int Slot => 321;

        private static Combatant Enemy(string name) => GameObject.Find(name).GetComponent<Combatant>();

        private static string State(Combatant enemy) => enemy.FSMOwner.graph.currentState?.name;

        [Test]
        public void GuardianTurnsAFrontalSwingBackAndTakesOneFromBehind()
        {
            var player = StartLevel();
            var guardian = Enemy("ENEMY_CataGuardian");
            // The guardian is assumed to be at full health when the level starts, so its max value
            // is the baseline.
            int hp = guardian.Health.MaxValue;
            player.Movement.SetPosition(new Vector2(EnemiesPart.GuardianX - 50, 0));

            Program.Run("press j 10");
            Assert.That(guardian.Health.CurrentValue, Is.EqualTo(hp));
            // The frontal swing deals nothing and pushes the player back by more than 5 units from
            // where it stood 50 to the left.
            Assert.That(player.transform.position.x, Is.LessThan(EnemiesPart.GuardianX - 55));

            player.Movement.SetPosition(new Vector2(EnemiesPart.GuardianX + 50, 0));
            // From 50 units to the right the player has to be turned left to strike the guardian's
            // back, which must cost exactly one SwingDamage.
            player.Flippable.Face(-1);
            Program.Run("press j 10");
            Assert.That(guardian.Health.CurrentValue, Is.EqualTo(hp - LevelScene.SwingDamage));
        }

        [Test]
        public void ExplodingEnemyRunsAtThePlayerAndBurstsKillingItself()
        {
            var player = StartLevel();
            var enemy = Enemy("ENEMY_Exploding");
            player.Movement.SetPosition(new Vector2(EnemiesPart.ExplodingX - 80, 0));

            Program.Run("wait 90");
            Assert.That(enemy.IsDead, Is.True);
            // The burst costs exactly ExplosionDamage, so the player is hit by it only once.
            Assert.That(player.Health.CurrentValue, Is.EqualTo(player.Health.MaxValue - EnemyKinds.ExplosionDamage));
        }

        [Test]
        public void FloatingEnemyKeepsItsHeightAndItsShotHitsUnlessBlocked()
        {
            var player = StartLevel();
            var enemy = Enemy("ENEMY_Floater");
            player.Movement.SetPosition(new Vector2(EnemiesPart.FloatingX - 100, 0));
            int hp = player.Health.MaxValue;

            // Holding k for 100 frames blocks the shots, so health is unchanged. The following 180
            // unblocked frames must cost exactly one ShotDamage.
            Program.Run("hold k 100");
            Assert.That(player.Health.CurrentValue, Is.EqualTo(hp));
            Program.Run("wait 180");
            Assert.That(player.Health.CurrentValue, Is.EqualTo(hp - EnemyKinds.ShotDamage));
            // The floater keeps its set height within 0.01 through all of this.
            Assert.That(enemy.transform.position.y, Is.EqualTo(EnemiesPart.FloatingHeight).Within(.01f));
        }

        [Test]
        public void SwingsFromARisingJumpKillTheFloatingEnemyAndItsCoinsFlyToThePlayer()
        {
            var player = StartLevel();
            var enemy = Enemy("ENEMY_Floater");
            player.Movement.SetPosition(new Vector2(EnemiesPart.FloatingX - 30, 0));
            int money = PlayerProfile.Current.currency;

            // Up to 5 rounds of a 10-frame jump followed by a 40-frame swing, stopping as soon as
            // the floater dies.
            for (int i = 0; i < 5 && !enemy.IsDead; i++)
            {
                Program.Run("hold space 10");
                Program.Run("press j 40");
            }
            Assert.That(enemy.IsDead, Is.True);
            Program.Run("wait 60");
            // The 60-frame wait lets the coins fly to the player. Currency then has to rise by
            // exactly the enemy's MoneyDrop.
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(money + enemy.MoneyDrop));
            var spawnSound = Engine.GetField<Audio.AudioEffect>(Object.FindObjectOfType<DropSpawner>(), "spawnSound");
            // The private spawnSound and its _playedHere flag are read by name, so renaming either
            // field breaks this check.
            Assert.That(Engine.GetField<bool>(spawnSound, "_playedHere"), Is.False, "an enemy's drop asks for no sound");
        }

        [Test]
        public void AlchemistsPotionSummonsAnEnemyThatFightsThePlayer()
        {
            var player = StartLevel();
            var alchemist = Enemy("ENEMY_Alchemist");
            player.Movement.SetPosition(new Vector2(EnemiesPart.AlchemistX - 120, 0));

            Program.Run("wait 130");
            Assert.That(alchemist.SummonCount, Is.EqualTo(1));
            // The summon is told apart from the level's own walkers by having a Target. Array.Find
            // returns null if there is none, and the next line then throws.
            var summon = System.Array.Find(Object.FindObjectsOfType<Combatant>(), c => c.name.StartsWith("ENEMY_Walker") && c.Target);
            Assert.That(summon.Target, Is.EqualTo(player.gameObject));
            // Ending up west of AlchemistX - 100 puts the summon on the player's side of the
            // alchemist.
            Assert.That(summon.transform.position.x, Is.LessThan(EnemiesPart.AlchemistX - 100));
        }

        [Test]
        public void BossUsesItsMovesAndDiesToSwingsDroppingItsMoney()
        {
            var player = StartLevel();
            // 99 health lets the player survive the boss's moves over the 400-frame wait.
            player.Health.SetMaxAndCurrentValue(99);
            var boss = Enemy("ENEMY_EmpireTracker");
            player.Movement.SetPosition(new Vector2(EnemiesPart.TrackerX - 120, 0));

            Program.Run("wait 400");
            Assert.That(boss.transform.position.x, Is.Not.EqualTo(EnemiesPart.TrackerX));
            Assert.That(boss.SummonCount, Is.EqualTo(1));
            Assert.That(player.Health.CurrentValue, Is.LessThan(99));

            int coins = Object.FindObjectsOfType<MoneyCollectible>().Length;
            for (int i = 0; i < 60 && !boss.IsDead; i++)
            {
                // Each round sets the player 20 units left of the boss, facing right, before a
                // 10-frame swing. This keeps it in reach while the boss moves, for at most 60
                // rounds.
                player.Movement.SetPosition(boss.transform.position + new Vector3(-20, 0));
                player.Flippable.Face(1);
                Program.Run("press j 10");
            }
            Assert.That(boss.IsDead, Is.True);
            // Coins are counted before the fight, so only the boss's drop has to raise the count.
            Assert.That(Object.FindObjectsOfType<MoneyCollectible>().Length, Is.GreaterThan(coins));
        }
    }
}

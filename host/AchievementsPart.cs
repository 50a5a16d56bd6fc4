// The level's AchievementManager, as the level's scene holds it: its 47 Achievement assets, each named by its ID (the
// manager's field name, which is also the store ID) and, where its check reads one, with its threshold. Unlocks go
// through the manager's own path: logged, told to the store (the Steamworks stand-in reports Steam not running) and
// saved to achievs.prs, which the next start loads.
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Host
{
    public static class AchievementsPart
    {
        /// <summary>
        /// The thresholds the manager's checks read (counts, money, seconds); the other achievements have none.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, int> Thresholds = new Dictionary<string, int>
        {
            ["killEnemyCount"] = 1,
            ["killEnemyWithCollisionCount"] = 10,
            ["killNonFlyingMidAir"] = 10,
            ["killManyEnemiesInOneHit"] = 2,
            ["getAllHP"] = 12,
            ["getAllMana"] = 6,
            ["getMoney1"] = 15,
            ["getMoney2"] = 1000,
            ["achieveComboCount"] = 30,
            ["killEnemyAfterStunnedDuration"] = 3,
            ["breakSanctiteDeposits"] = 10,
            ["triggerFuryCount"] = 10,
            ["stunQuicklyCount"] = 3,
            ["perfectBlockMultipleInQuickSuccession"] = 3,
        };

        public static AchievementManager Build()
        {
            var manager = new GameObject("AchievementManager").AddComponent<AchievementManager>();
            foreach (FieldInfo field in typeof(AchievementManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.FieldType != typeof(Achievement))
                {
                    continue;
                }
                var achievement = ScriptableObject.CreateInstance<Achievement>();
                achievement.name = field.Name;
                achievement.value = Thresholds.TryGetValue(field.Name, out int value) ? value : 0;
                Engine.SetField(manager, field.Name, achievement);
            }
            return manager;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using Combat;
using SceneGraph;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zalvavia.Input;
using Zalvavia.Physics;

/// <summary>
/// One per level scene: holds the player, the virtual camera and the shared hits, and loads scenes. A load names the
/// scene and where the player arrives (an entrance, the latest checkpoint); the LevelManager of the loaded scene
/// places the player there and gives it its saved stats.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    public const string MainMenuSceneID = "MainMenu";

    /// <summary>
    /// Where a new game starts, while the profile has no checkpoint yet.
    /// </summary>
    public const string NewGameSceneID = "prologuedream";

    public static float DBG_OverrideMovementSpeed;
    public static float DBG_OverrideJumpForce;
    public static int DBG_OverrideDamage;
    public static bool DBG_UnlockAllTrials;

    [SerializeField] private Fjor player;
    [SerializeField] private CinemachineVirtualCamera vCam;
    [SerializeField] private SceneCollection sceneCollection;
    [SerializeField] private List<Combatant> enemyPrefabs = new List<Combatant>();
    [SerializeField] private LayerMask layerDamageable;
    [SerializeField] private LayerMask ground;
    [SerializeField] private Hit wallHit;
    [SerializeField] private Hit poisonHit;

    public static Fjor Player => Instance ? Instance.player : null;
    public static CinemachineVirtualCamera VCam => Instance.vCam;
    public static LayerMask LayerDamageable => Instance.layerDamageable;
    public static Hit WallHit => Instance.wallHit;
    public static Hit PoisonHit => Instance.poisonHit;
    public static bool MoneyDropsEnabled { get; set; } = true;

    /// <summary>
    /// True from the moment a load is asked for until the loaded scene has placed its player.
    /// </summary>
    public static bool IsTransitioning { get; private set; }

    public static string ActiveSceneID => SceneManager.GetActiveScene().name;
    public static string ActiveRegionID => GetRegionID(ActiveSceneID);
    public static bool IsMainMenu => ActiveSceneID.Equals(MainMenuSceneID, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The region a scene belongs to, from the scene collection; null when the scene is not in it.
    /// </summary>
    public static string GetRegionID(string sceneID)
    {
        if (!Instance || !Instance.sceneCollection)
        {
            return null;
        }
        var data = Instance.sceneCollection.SceneDatas.Find(x =>
            string.Equals(x.name, sceneID, StringComparison.OrdinalIgnoreCase));
        return data?.regionID;
    }

    public static Combatant GetEnemyPrefabByID(string id)
    {
        return Instance.enemyPrefabs.Find(x => x.name == "ENEMY_" + id);
    }

    /// <summary>
    /// Loads the scene of the latest checkpoint (the new game scene for a profile without one) and places the player
    /// at that checkpoint, or at the mini checkpoint saved there.
    /// </summary>
    public static void LoadAtLastCheckpoint()
    {
        var scene = PlayerProfile.Current.sceneOfLatestCheckpoint;
        PlayerProfile.Current.transitioningEntrance = null;
        Load(string.IsNullOrEmpty(scene) ? NewGameSceneID : scene);
    }

    public static void LoadMainMenu()
    {
        Load(MainMenuSceneID);
    }

    /// <summary>
    /// Loads the scene after the delay, in real time; the player arrives at its checkpoint.
    /// </summary>
    public static void TravelTo(string sceneID, float delay)
    {
        IsTransitioning = true;
        PlayerProfile.Current.transitioningEntrance = null;
        Instance.StartCoroutine(LoadAfter(sceneID, delay));
    }

    /// <summary>
    /// Loads the scene that the entrance leads to; the player arrives at the matching entrance there.
    /// </summary>
    public static void TransitionFromEntrance(string entranceName)
    {
        var (scene, entrance) = Instance.sceneCollection.FindMatchingTargetSceneAndEntrance(entranceName);
        if (scene == null)
        {
            return;
        }
        PlayerProfile.Current.transitioningEntrance = entrance;
        Load(scene);
    }

    /// <summary>
    /// Gives the player the max and current health and mana that the profile and the equipped runes make.
    /// </summary>
    public static void LoadPlayerStats()
    {
        var profile = PlayerProfile.Current;
        var fjor = Player;
        if (profile == null || !fjor)
        {
            return;
        }
        fjor.Health.SetMaxAndCurrentValue(Fjor.BASE_MAX_HP + profile.lifeOrbsCollected
            - (ArtifactInventory.IsActive<ArtifactHealOnSkill>() ? ArtifactHealOnSkill.HPReduction : 0));
        // -1 is a profile that has not saved its stats yet: it starts full.
        if (profile.currentHP > 0)
        {
            fjor.Health.Set(profile.currentHP);
        }
        fjor.Rage.MaxValue = Fjor.BASE_MAX_MANA + (profile.manaShardsCollected / 2 +
                                    (ArtifactInventory.IsActive<ArtifactIncreaseMaxMana>() ? ArtifactIncreaseMaxMana.INCREASE : 0)) * Rage.ExtraMaxManaPerCollectible;
        if (profile.currentMana >= 0)
        {
            fjor.Rage.Set(profile.currentMana);
        }
        else
        {
            fjor.Rage.RestoreFull();
        }
    }

    private static IEnumerator LoadAfter(string sceneID, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Load(sceneID);
    }

    private static void Load(string sceneID)
    {
        IsTransitioning = true;
        SceneManager.LoadScene(sceneID);
    }

    /// <summary>
    /// The characters of this scene collide with its ground layers.
    /// </summary>
    private void Awake()
    {
        CharacterMovement.Ground = ground;
    }

    private void Start()
    {
        if (player && PlayerProfile.Current != null)
        {
            PlayerProfile.Current.visitedScenes.Add(ActiveSceneID);
            PlacePlayer();
            LoadPlayerStats();
            player.Init();
        }
        InputProvider.Init();
        IsTransitioning = false;
    }

    /// <summary>
    /// At the entrance the profile says the player is coming through, else at the mini checkpoint saved in this
    /// scene, else at this scene's checkpoint; with none of these the player stays where the scene put it.
    /// </summary>
    private void PlacePlayer()
    {
        var profile = PlayerProfile.Current;
        if (!string.IsNullOrEmpty(profile.transitioningEntrance))
        {
            var entrance = Array.Find(FindObjectsOfType<SceneTransitionEntrance>(),
                x => x.name == profile.transitioningEntrance);
            profile.transitioningEntrance = null;
            if (entrance)
            {
                player.Movement.SetPosition(entrance.transform.position);
                player.Flippable.Face(entrance.FaceLeft ? -1 : 1);
                entrance.PlayFadeIn();
                return;
            }
        }

        bool inCheckpointScene = string.Equals(profile.sceneOfLatestCheckpoint, ActiveSceneID,
            StringComparison.OrdinalIgnoreCase);
        if (inCheckpointScene && profile.miniCheckpointActive)
        {
            player.Movement.SetPosition(new Vector2(profile.miniCheckpointSpawnX, profile.miniCheckpointSpawnY));
            player.Flippable.Face(profile.miniCheckpointFaceRight ? 1 : -1);
            return;
        }

        var checkpoint = Array.Find(FindObjectsOfType<Checkpoint>(), x => !x.MiniCheckpoint);
        if (checkpoint)
        {
            player.Movement.SetPosition(checkpoint.transform.position);
        }
    }
}

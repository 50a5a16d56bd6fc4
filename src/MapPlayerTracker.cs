using System;
using Coffee.UISoftMask;
using SceneGraph;
using UnityEngine;

/// <summary>
/// Keeps the world map's player mark at the player's place, over the room of the active scene at the point of the
/// room's rect that the player takes in the scene's bounds, and records each chunk of that room the mark enters
/// ("room.chunk") in the profile's visited map chunks, which the map reveals.
/// </summary>
public class MapPlayerTracker : MonoBehaviour
{
    [SerializeField] private SceneCollection sceneCollection;
    [SerializeField] private RectTransform content;
    [SerializeField] private RectTransform playerMark;

    private void LateUpdate()
    {
        var player = LevelManager.Player;
        var room = content.Find(LevelManager.ActiveSceneID.ToLowerInvariant()) as RectTransform;
        var scene = sceneCollection.SceneDatas.Find(x =>
            string.Equals(x.name, LevelManager.ActiveSceneID, StringComparison.OrdinalIgnoreCase));
        if (!player || !room || scene == null || PlayerProfile.Current == null)
        {
            return;
        }

        Vector3 min = scene.bounds.min;
        Vector3 size = scene.bounds.size;
        Vector2 place = player.transform.position;
        var inRoom = new Vector2(
            Mathf.Lerp(room.rect.xMin, room.rect.xMax, (place.x - min.x) / size.x),
            Mathf.Lerp(room.rect.yMin, room.rect.yMax, (place.y - min.y) / size.y));
        playerMark.position = room.TransformPoint(inRoom);

        for (int i = 0; i < room.childCount; i++)
        {
            var chunk = room.GetChild(i) as RectTransform;
            if (chunk && chunk.GetComponent<MaskingShape>() &&
                chunk.rect.Contains(chunk.InverseTransformPoint(playerMark.position)))
            {
                PlayerProfile.Current.visitedMapChunks.Add(room.name + "." + chunk.name);
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// Sits on the world map's content, whose children are the room UIs, each named after its scene ID. Tells which
/// revealed room lies under a point of the map.
/// </summary>
public class MapRevealer : Singleton<MapRevealer>
{
    /// <summary>
    /// The name of the room UI, of a scene the player has visited, whose rect holds the world position; null when
    /// there is none or no map is loaded.
    /// </summary>
    public static string GetSelectedSceneID(Vector3 position)
    {
        if (!Instance)
        {
            return null;
        }
        Transform content = Instance.transform;
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i) is RectTransform room
                && room.gameObject.activeInHierarchy
                && PlayerProfile.Current.visitedScenes.Contains(room.name)
                && room.rect.Contains(room.InverseTransformPoint(position)))
            {
                return room.name;
            }
        }
        return null;
    }
}

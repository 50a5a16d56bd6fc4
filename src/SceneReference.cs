using System;
using UnityEngine;

/// <summary>
/// A scene named in an asset, kept by its path as the asset's data sets it.
/// </summary>
[Serializable]
public class SceneReference
{
    [SerializeField] private string scenePath;
}

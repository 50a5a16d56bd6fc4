/*
 * Abstract item contract with icon, price, name and description, marked Obsolete so referencing
 * code gets a warning.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

[Obsolete]
public abstract class Item : MonoBehaviour
{
    public abstract Sprite Icon { get; }

    public abstract int Price { get; }

    public abstract string Name { get; }

    public abstract string Description { get; }
}

/*
 * Obsolete item whose Name is the Unity object name and whose icon, description and price come
 * from inspector fields.
 */
using System;
using UnityEngine;

[Obsolete]
public class Rune : Item
{
  public int price;
  public Sprite icon;
  [TextArea]
  public string description;

  public override Sprite Icon => icon;
  public override string Name => base.name;
  public override string Description => description;
  public override int Price => price;
}

/// <summary>
/// Saved per-item state, with four public mutable fields; the equipment slot defaults to -1 when
/// the caller omits it.
/// </summary>
public class ItemSavableData
{
  public bool Collected;
  public bool Equipped;
  public bool NewlyAcquired;
  public int  EquipmentSlot;

  public ItemSavableData(bool equipped, bool collected, bool newlyAcquired, int equipmentSlot = -1)
  {
    Equipped        = equipped;
    Collected       = collected;
    NewlyAcquired   = newlyAcquired;
    EquipmentSlot   = equipmentSlot;
  }
}

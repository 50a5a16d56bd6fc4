/*
 * Identifies a finished combat trial battle by scene, trial group and battle, and carries a
 * recorded time that plays no part in equality.
 */
using System;

public struct CombatTrialCompletion : IEquatable<CombatTrialCompletion> {
  public string sceneID;
  public int trialGroupID;
  public int battleID;

  /// <summary>
  /// Left out of Equals and GetHashCode, so a completion with only a different time is a duplicate
  /// in a set.
  /// </summary>
  public float recordTime;

  public CombatTrialCompletion(string sceneID, int trialGroupID, int battleID, float recordTime) {
    this.sceneID = sceneID;
    this.trialGroupID = trialGroupID;
    this.battleID = battleID;
    this.recordTime = recordTime;
  }

  public bool Equals(CombatTrialCompletion other) {
    return sceneID == other.sceneID && trialGroupID == other.trialGroupID && battleID == other.battleID;
  }

  public override bool Equals(object obj) {
    return obj is CombatTrialCompletion other && Equals(other);
  }

  public override int GetHashCode() {
    // Hashes the three fields Equals compares, so equal values share a hash.
    return HashCode.Combine(sceneID, trialGroupID, battleID);
  }

  public static bool operator==(CombatTrialCompletion left, CombatTrialCompletion right) {
    return left.Equals(right);
  }

  public static bool operator!=(CombatTrialCompletion left, CombatTrialCompletion right) {
    return !left.Equals(right);
  }
}

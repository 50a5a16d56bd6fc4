/*
 * Enumerates the six factions an IHittable reports through its Faction property.
 */
namespace Combat
{
    public enum Faction
    {
        Player,
        Enemy,
        Neutral,
        Hazards,
        Destructibles,
        CrystalBeacon
    }
}

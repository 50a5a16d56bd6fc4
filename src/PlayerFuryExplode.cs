/*
 * Use activates the area object only if this skill is allocated.
 */
using UnityEngine;

public class PlayerFuryExplode : Skill
{
    public GameObject area;

    public void Use()
    {
        if(Allocated)
        {
            area.SetActive(true);
        }
    }
}

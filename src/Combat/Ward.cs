/*
 * A stat allowed once per object, whose previous value is set to zero after base Start.
 */
using UnityEngine;

namespace Combat
{
    [DisallowMultipleComponent]
    public class Ward : Stat
    {
        protected override void Start()
        {
            base.Start();
            PreviousValue = 0;
        }
    }
}

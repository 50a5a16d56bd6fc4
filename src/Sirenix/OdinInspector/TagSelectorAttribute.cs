/*
 * Empty marker attribute, allowed on fields and properties, that carries no data.
 */
using UnityEngine;
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TagSelectorAttribute : Attribute
	{

	}
}

using System;
using UnityEngine;

/// <summary>
/// Marks a serialized field that the inspector shows but does not let be edited.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ReadOnlyAttribute : PropertyAttribute
{
}

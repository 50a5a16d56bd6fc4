/*
 * Marker attribute for classes, usable once per class, carrying no members.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public sealed class DisableComponentMultipleUsage : Attribute
{
}

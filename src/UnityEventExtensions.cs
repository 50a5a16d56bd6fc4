/*
 * Declares concrete, non-generic serializable event types: UnityEvent subclasses for float, bool
 * and Hit, and UltEvent subclasses for Hit, GameObject, Transform, Combatant, float, int and
 * Vector2. This lets fields of these types be serialized and shown in the inspector.
 */
using System;
using Combat;
using UltEvents;
using UnityEngine;
using UnityEngine.Events;


#region UnityEvents

[Serializable]
public class UnityEventFloat : UnityEvent<float>
{
}

[Serializable]
public class UnityEventBool : UnityEvent<bool>
{
}

[Serializable]
public class UnityEventHit : UnityEvent<Hit>
{
}

#endregion


#region UltEvents

[Serializable]
public sealed class HitEvent : UltEvent<Hit>
{
}

[Serializable]
public sealed class GameObjectEvent : UltEvent<GameObject>
{
}

[Serializable]
public sealed class TransformEvent : UltEvent<Transform>
{
}

[Serializable]
public sealed class CombatantEvent : UltEvent<Combatant>
{
}

[Serializable]
public sealed class FloatEvent : UltEvent<float>
{
}

[Serializable]
public sealed class IntEvent : UltEvent<int>
{
}

[Serializable]
public sealed class Vector2Event : UltEvent<Vector2>
{
}

#endregion

// Stand-in for UltEvents.PersistentCall (UltEvents library): one call a scene sets on an event, kept as its
// target object (none for a static method), the method's name and its parameter types, found again when called.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UltEvents
{
    [Serializable]
    public sealed class PersistentCall
    {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        [SerializeField] private Object _target;
        [SerializeField] private string _staticType;
        [SerializeField] private string _methodName;
        [SerializeField] private string[] _parameterTypes;

        public PersistentCall(Delegate method)
        {
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            MethodInfo info = method.Method;
            if (info.IsStatic)
            {
                _staticType = info.DeclaringType.AssemblyQualifiedName;
            }
            else if (method.Target is Object target)
            {
                _target = target;
            }
            else
            {
                throw new ArgumentException("A persistent call needs a UnityEngine.Object target or a static method.");
            }
            _methodName = info.Name;
            _parameterTypes = info.GetParameters().Select(p => p.ParameterType.AssemblyQualifiedName).ToArray();
        }

        internal void Invoke(object[] eventArgs)
        {
            bool isStatic = _staticType != null;
            if (!isStatic && !_target)
            {
                return;
            }
            Type type = isStatic ? Type.GetType(_staticType) : _target.GetType();
            Type[] parameterTypes = _parameterTypes.Select(Type.GetType).ToArray();
            MethodInfo method = type.GetMethod(_methodName, Flags | (isStatic ? BindingFlags.Static : BindingFlags.Instance),
                null, parameterTypes, null);
            if (method == null)
            {
                Debug.LogError($"UltEvent: method {type.Name}.{_methodName} not found.");
                return;
            }
            // The event's own arguments are passed straight to the method. UltEvents instead keeps
            // a stored argument for each parameter, which can be a fixed value or a link to an
            // event parameter.
            method.Invoke(isStatic ? null : _target, parameterTypes.Length == 0 ? null : eventArgs);
        }
    }
}

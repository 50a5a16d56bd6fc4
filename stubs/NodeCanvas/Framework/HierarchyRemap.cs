// Part of the NodeCanvas stand-in: when Instantiate copies an object whose graph or blackboard the copy
// shares with its original, references into the original's hierarchy are pointed at the matching object
// of the copy, as a deserialized graph instance would have them.
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    internal static class HierarchyRemap
    {
        /// <summary>
        /// Returns the value to use in the copy: a GameObject or Component inside the copied tree is
        /// swapped for its counterpart; anything else is returned unchanged.
        /// </summary>
        public static object Remap(object value, GameObject original, GameObject copy)
        {
            if (original == null || copy == null || original == copy)
            {
                return value;
            }
            GameObject target = value as GameObject;
            Component component = value as Component;
            if (component is object)
            {
                if (!component)
                {
                    return value;
                }
                target = component.gameObject;
            }
            if (target is null || !target)
            {
                return value;
            }

            // The copied tree starts at the highest ancestors the two do not share.
            Transform fromRoot = original.transform;
            Transform toRoot = copy.transform;
            while (fromRoot.parent != null && toRoot.parent != null && fromRoot.parent != toRoot.parent)
            {
                fromRoot = fromRoot.parent;
                toRoot = toRoot.parent;
            }

            var path = new List<int>();
            Transform t = target.transform;
            while (t != null && t != fromRoot)
            {
                path.Add(t.GetSiblingIndex());
                t = t.parent;
            }
            if (t == null)
            {
                return value;
            }

            Transform mapped = toRoot;
            for (int i = path.Count - 1; i >= 0; i--)
            {
                if (path[i] >= mapped.childCount)
                {
                    return value;
                }
                mapped = mapped.GetChild(path[i]);
            }

            if (component is null)
            {
                return mapped.gameObject;
            }
            return SameComponent(component, target, mapped.gameObject) ?? value;
        }

        private static Component SameComponent(Component component, GameObject from, GameObject to)
        {
            int index = 0;
            foreach (Component c in from.GetComponents<Component>())
            {
                if (c == component)
                {
                    break;
                }
                if (c.GetType() == component.GetType())
                {
                    index++;
                }
            }
            foreach (Component c in to.GetComponents<Component>())
            {
                if (c.GetType() == component.GetType())
                {
                    if (index == 0)
                    {
                        return c;
                    }
                    index--;
                }
            }
            return null;
        }
    }
}

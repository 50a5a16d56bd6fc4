// Stand-in for the ParadoxNotion.Design attributes (NodeCanvas library): editor hints on task classes and
// fields. They only hold their arguments; nothing reads them at run time.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public readonly string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public readonly string description;

        public DescriptionAttribute(string description)
        {
            this.description = description;
        }
    }

    /// <summary>
    /// The name a task shows instead of its class name (Task.name reads it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        public readonly string name;

        public NameAttribute(string name)
        {
            this.name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        public readonly string fieldName;
        public readonly int checkValue;

        public ShowIfAttribute(string fieldName, int checkValue)
        {
            this.fieldName = fieldName;
            this.checkValue = checkValue;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SliderFieldAttribute : Attribute
    {
        public readonly float left;
        public readonly float right;

        public SliderFieldAttribute(float left, float right)
        {
            this.left = left;
            this.right = right;
        }
    }
}

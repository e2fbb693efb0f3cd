/*
 * Enum helpers. GetDescription reads a member's DescriptionAttribute text, and MapEnum converts a
 * value to another enum type by member name.
 */
using System;
using System.ComponentModel;
using System.Reflection;


namespace Shared.Source.Util.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            // Null for a value with no named member, such as an undefined number cast to the enum.
            // A member without the attribute also gives null.
            var name = Enum.GetName(type, value);
            if (name == null)
            {
                return null;
            }
            FieldInfo field = type.GetField(name);
            if (field == null)
            {
                return null;
            }
            if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
            {
                return attr.Description;
            }
            return null;
        }

        public static T? MapEnum<T>(this Enum from)
            where T : struct
        {
            try
            {
                // The name match ignores case. A name that T lacks makes Parse throw, which
                // becomes null.
                return (T)Enum.Parse(typeof(T), from.ToString(), true);
            }
            catch
            {
                return null;
            }
        }
    }
}

/*
 * Wraps reflection lookups of one attribute type T on objects, types and properties. The object
 * overloads pass on the runtime type of the object. The "first" methods build on the
 * array-returning ones.
 */
using System.Linq;

namespace EasiCamera.Helpers
{
    /// <summary>
    /// T is fixed per closed generic type, so each helper call checks for a single attribute type.
    /// </summary>
    public static class AttributeUtil<T> where T : System.Attribute
    {
        public static bool IsDefined(object obj, bool inherit = false)
        {
            // obj.GetType() throws NullReferenceException when obj is null.
            return IsDefined(obj.GetType(), inherit);
        }

        public static bool IsDefined(System.Type type, bool inherit = false)
        {
            return type.IsDefined(typeof(T), inherit);
        }

        public static bool IsDefined(System.Reflection.PropertyInfo property, bool inherit = false)
        {
            return property.IsDefined(typeof(T), inherit);
        }

        public static T GetFirstCustomAttribute(object obj, bool inherit = false)
        {
            return GetFirstCustomAttribute(obj.GetType(), inherit);
        }

        /// <summary>
        /// Returns default(T), which is null for an attribute class, when no attribute is found, so
        /// callers must check for null.
        /// </summary>
        public static T GetFirstCustomAttribute(System.Type type, bool inherit = false)
        {
            var attributes = GetCustomAttributes(type, inherit);
            if (attributes.Any())
            {
                return attributes.First();
            }
            return default(T);
        }

        public static T GetFirstCustomAttribute(System.Reflection.PropertyInfo property, bool inherit = false)
        {
            var attributes = GetCustomAttributes(property, inherit);
            if (attributes.Any())
            {
                return attributes.First();
            }
            return default(T);
        }

        public static T[] GetCustomAttributes(System.Type type, bool inherit = false)
        {
            // The cast relies on the reflection call returning an array typed as T.
            return (T[])type.GetCustomAttributes(typeof(T), inherit);
        }

        public static T[] GetCustomAttributes(System.Reflection.PropertyInfo property, bool inherit = false)
        {
            return (T[])property.GetCustomAttributes(typeof(T), inherit);
        }
    }
}

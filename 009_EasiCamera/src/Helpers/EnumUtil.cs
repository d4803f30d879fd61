/*
 * Enum reflection helpers. GetAttribute returns the first attribute of type T declared on the
 * member that matches the value's name, or default (null) if there is none. GetValues lists every
 * value of T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EasiCamera.Helpers
{
    public static class EnumUtil
    {
        public static T GetAttribute<T>(this Enum enumVal) where T : Attribute
        {
            // A value with no member of that exact name, such as combined flags, gives GetMember
            // an empty array, so [0] throws.
            var attributes =
                enumVal.GetType()
                    .GetMember(enumVal.ToString())?[0]
                    .GetCustomAttributes(typeof(T), false)
                    ?.ToArray();

            return !(attributes?.Any() ?? false) ? default(T) : (T)attributes.First();
        }

        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}

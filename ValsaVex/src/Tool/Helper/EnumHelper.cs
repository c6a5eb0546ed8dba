/*
 * Offers enum helpers that read one attribute from a member and convert an int to an enum only
 * when that number is defined.
 */
using System;

namespace ValsaVex.Tool.Helper
{
    public static class EnumHelper
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : System.Attribute
        {
            var type = enumVal.GetType();
            var memInfo = type.GetMember(enumVal.ToString());
            // GetMember returns an empty array for a value without a named member, so indexing [0]
            // then throws.
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        public static  bool TryConvert<T>(int value, out T result) 
        {
            result = default(T);
            var success = Enum.IsDefined(typeof(T), value);
            if (success)
                result = (T)Enum.ToObject(typeof(T), value);
            return success;
        }


    }
}

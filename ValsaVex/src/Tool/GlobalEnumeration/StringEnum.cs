/*
 * Defines a StringValue attribute holding one string, and a lookup that reads it back from an enum
 * member, as ScreenType uses.
 */
using System;
using System.Linq;

namespace ValsaVex.Tool.GlobalEnumeration
{
    public class StringValue : System.Attribute
    {
        private string _value;

        public StringValue(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
    public static class StringEnum
    {
        /// <summary>
        /// Returns the first StringValue on the member named by value.ToString(), or null when the
        /// member has none. For a value with no named member, GetField returns null and the
        /// attribute call throws.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            //Get the most derived type:            
            string output = null;
            Type type = value.GetType();
            // Get the field from this type.. 
            System.Reflection.FieldInfo fi = type.GetField(value.ToString());

            // Get the StringValueAttributes 
            StringValue[] attrs =
               fi.GetCustomAttributes(typeof(StringValue), false) as StringValue[];

            // Return the first if there was a match. 
            if (attrs.Length > 0)
                output = attrs[0].Value;

            return output;
        }
    }

}

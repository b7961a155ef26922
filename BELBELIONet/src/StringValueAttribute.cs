using System;

namespace BELBELIO.Common
{
    /// <summary>
    /// The text an enum member stands for: a path template, a role code or a message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public string value { get; private set; }

        public StringValueAttribute(string value)
        {
            this.value = value;
        }
    }

    public static class EnumUtils
    {
        /// <summary>
        /// Returns the StringValue text of an enum member, or null when it has none.
        /// </summary>
        public static string toStringValue<T>(this T value) where T : struct
        {
            var field = typeof(T).GetField(value.ToString());
            if (field == null)
                return null;

            var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].value : null;
        }
    }
}

using System;
using System.ComponentModel;

namespace Zenritro.ZENLELIX.Business.Helpers
{
    public static class CommonObjectHelper
    {
        /// <summary>
        /// recived a object and returns a boolean value based on the object type
        /// If the object is not boolean or string evaluates to false
        /// for string s[Tt][Rr][Uu][Ee] evaluated to true
        /// s[Xx]|s[Tt][Rr][Uu][Ee] evaluates to true
        /// 
        /// For all other values the value returned is false
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <returns>a boolean representation of the object</returns>
        public static bool GetBooleanValue(object value)
        {
            if (value == null) return false;

            if (value is bool)
                return (bool)value;

            if (value is string)
            {
                bool result;
                if (Boolean.TryParse((string)value, out result))
                    return result;
                
                return ((string)value ).Trim() == "X";
            }

            return false;
        }

        public static T GetObjectValue<T>(object value)
        {
            return GetObjectValue<T>(value, default(T));
        }
        
        public static T GetObjectValue<T>(object value, T defaultValue)
        {
            if (value == null)
                return defaultValue;

            if (value is T)
                return (T)value;

            Type target = typeof(T);
            TypeConverter targetConverter = TypeDescriptor.GetConverter(target);
            try
            {
                return (T)targetConverter.ConvertTo(value, target);
            }
            catch
            {
                return defaultValue;
            }
            
        }
    }
}

using System;

namespace SetupLibrary
{
    /// <summary>
    /// Conversions that return the given default instead of throwing. A null value converts to
    /// false or 0, not to the default.
    /// </summary>
    class Converter
    {
        internal static bool ToBoolean(object value, bool _default)
        {
            try
            {
                return Convert.ToBoolean(value);
            }
            catch
            {
            }

            return _default;
        }

        internal static string ToString(object value, string _default)
        {
            try
            {
                return Convert.ToString(value);
            }
            catch
            {
            }

            return _default;
        }

        internal static int ToInt32(object value, int _default)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch
            {
            }

            return _default;
        }
    }
}

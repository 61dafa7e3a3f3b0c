/*
 * Wraps Convert so that any exception returns the caller's default instead. A null input is not an
 * exception and yields Convert's own result (false, 0 or an empty string). Example: ToInt32("abc",
 * 7) returns 7.
 */
using System;

namespace SetupLibrary
{
    class Converter
    {
        internal static bool ToBoolean(object value, bool _default)
        {
            try
            {
                return Convert.ToBoolean(value);
            }
            catch { }

            return _default;
        }

        internal static string ToString(object value, string _default)
        {
            try
            {
                return Convert.ToString(value);
            }
            catch { }

            return _default;
        }

        internal static int ToInt32(object value, int _default)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch { }

            return _default;
        }
    }
}

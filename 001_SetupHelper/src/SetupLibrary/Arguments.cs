using System; 
using System.Collections.Generic;
using System.Linq;

namespace SetupLibrary
{
    /// <summary>
    /// Command-line settings in key=value form, kept in a static dictionary.
    /// </summary>
    class Arguments
    {
        static private Dictionary<string, string> ParsedArgs = null;

        internal static bool Parse(string[] args)
        {
            try
            {
                // Splits only at the first '=', so values may contain '='. An argument without '='
                // or a duplicate key throws here, so Parse returns false. Keys are case-sensitive.
                ParsedArgs = args.Select(s => s.Split(new char[] { '=' }, 2)).ToDictionary(s => s[0], s => s[1]);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Parse Arguments Exception, Reason:\n{0}", e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Returns null before a successful Parse or when the key is absent.
        /// </summary>
        internal static string Get(string key)
        {
            if (ParsedArgs == null)
            {
                return null;
            }

            try
            {
                if (ParsedArgs.TryGetValue(key, out string value))
                {
                    return value;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Get Arguments Exception, Reason:\n{0}", e.ToString());
            }

            return null;
        }

        internal static string Print()
        {
            if (ParsedArgs == null)
            {
                return null;
            }

            try
            {
                return string.Format("[{0}]", string.Join(", ", ParsedArgs.Select(s => s.Key + "=" + s.Value).ToArray()));
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Print Arguments Exception, Reason:\n{0}", e.ToString());
            }

            return null;
        }
    }
}

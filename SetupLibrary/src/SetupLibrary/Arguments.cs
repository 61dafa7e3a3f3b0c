/*
 * Parses command-line arguments of the form key=value into a shared static dictionary that Get and
 * Print read. Parse must run first, or both return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SetupLibrary
{
    class Arguments
    {
        static Dictionary<string, string> ParsedArgs;

        internal static bool Parse(string[] args)
        {
            try
            {
                // Splits at the first '=' only, so "a=b=c" gives key a and value b=c. An argument
                // without '=' has no s[1], and a repeated key makes ToDictionary throw; both end
                // in false with ParsedArgs unchanged. No arguments give an empty dictionary and
                // true.
                ParsedArgs = args.Select(x => x.Split(new char[] { '=' }, 2)).ToDictionary(s => s[0], s => s[1]);
                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Parse Arguments Exception, Reason:\n{0}", exc.ToString());
            }

            return false;
        }


        internal static string Get(string key)
        {
            if(ParsedArgs == null)
            {
                return null;
            }

            try
            {
                string value;
                // Keys match case-sensitively; a missing key returns null.
                if(ParsedArgs.TryGetValue(key, out value) == true)
                {
                    return value;
                }
            }
            catch(Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Get Arguments Exception, Reason:\n{0}", exc.ToString());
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
                // Renders as, e.g., [job=install, launch=true] in dictionary order.
                return String.Format("[{0}]", String.Join(", ", ParsedArgs.Select(s => s.Key + "=" + s.Value).ToArray()));
            }
            catch (Exception exc)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Print Arguments Exception, Reason:\n{0}", exc.ToString());
            }
            return null;
        }
    }
}

/*
 * Supplies the culture and region from the Windows user globalization preferences and looks up
 * localized strings in the WPF application's resources. Both preference values are read once and
 * cached in static fields. Animation tags map to resource keys of the form String_Animation_{tag},
 * with the enum name as the fallback.
 */
using System;
using System.Linq;
using Windows.System.UserProfile;

namespace RenviLix
{
    internal class MultiLanguageHelper
    {
        private static string _CurrentCulture = string.Empty;
        /// <summary>
        /// This field is public and filled only when empty, so a value assigned beforehand takes
        /// precedence over the system region.
        /// </summary>
        public static string _CurrentGeographicRegion = string.Empty;
        public static string CurrentCulture
        {
            get 
            {
                if( string.IsNullOrEmpty(_CurrentCulture) ) 
                {
                    // Takes the first language in the user's preferred list.
                    _CurrentCulture = GlobalizationPreferences.Languages[0];
                }

                return _CurrentCulture;
            }
        }

        public static string CurrentGeographicRegion
        {
            get 
            {
                if( string.IsNullOrEmpty( _CurrentGeographicRegion ) ) 
                {
                    _CurrentGeographicRegion = GlobalizationPreferences.HomeGeographicRegion;
                }

                return _CurrentGeographicRegion;
            }
        }

        /// <summary>
        /// A missing key yields null from the resource lookup; a resource that is not a string
        /// makes the cast throw, which is logged and leaves the empty result.
        /// </summary>
        public static string GetString (string Key) 
        {
            string result = string.Empty;
            try {
                result = (string)System.Windows.Application.Current.Resources[Key];
            } catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        public static string AnimationTag_Action_TranslationConverter(AnimationTag_Action animationTag_Action) 
        {
            string result = string.Empty;
            try 
            {
                string translation_string_key = animationTag_Action.ToString();

                // Every walking tag, including the run variants, shares the single Walking
                // translation.
                if( translation_string_key.Contains("WalkAround") ) 
                {
                    translation_string_key = "Walking";
                }

                string translation = GetString( string.Format("String_Animation_{0}" , translation_string_key ) );

                // Without a translation, the raw enum name is shown.
                if( string.IsNullOrEmpty(translation) ) 
                {
                    result = animationTag_Action.ToString();
                }
                else
                {
                    result = translation;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }            
            return result;
        }


    }
}

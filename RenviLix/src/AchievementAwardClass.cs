/*
 * Holds one achievement's reward as a type tag, a preview tag and an untyped payload, and reads
 * that shape back from JSON with a custom Json.NET converter. ReadJson reads AwardType first
 * because it decides how the Award token becomes an object, while writing is left to the
 * serializer's default handling.
 */
using Newtonsoft.Json.Linq;
using System;

namespace RenviLix
{
    /// <summary>
    /// Award's runtime type follows AwardType as the converter builds it: an AnimationTag_Action
    /// value for Animation, a string for Function.
    /// </summary>
    public class AchievementAwardClass
    {
        public AchievementAwardType AwardType;
        public AchievementAwardPreviewType PreviewType;
        public object Award { get; set; }

        public AchievementAwardClass(AchievementAwardType awardType, AchievementAwardPreviewType previewType, object award)
        {
            AwardType = awardType;
            PreviewType = previewType;
            Award = award;
        }
    }

    public class AchievementAwardClassConverter : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// With CanWrite false the serializer does not call WriteJson when writing, so its throw is
        /// not reached during serialization.
        /// </summary>
        public override bool CanWrite => false;
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (objectType == typeof(AchievementAwardClass))
            {
                var jsonObject = serializer.Deserialize<JObject>(reader);

                // Enum.Parse takes the member name as a string, e.g. "Animation"; a missing key or
                // an unknown name throws here.
                AchievementAwardType awardType = (AchievementAwardType)Enum.Parse(typeof(AchievementAwardType), (string)jsonObject["AwardType"]);
                AchievementAwardPreviewType previewType = (AchievementAwardPreviewType)Enum.Parse(typeof(AchievementAwardPreviewType), (string)jsonObject["PreviewType"]);
                object award = null;

                // Only Animation and Function have a payload mapping, and any other award type
                // ends in the exception below.
                if (awardType == AchievementAwardType.Animation)
                {
                    award = (AnimationTag_Action)Enum.Parse(typeof(AnimationTag_Action), (string)jsonObject["Award"]);
                }
                else if (awardType == AchievementAwardType.Function)
                {
                    award = (string)jsonObject["Award"];
                }
                else
                {
                    throw new NotImplementedException(string.Format("AwardType not Implemented : {0}", awardType));
                }

                return new AchievementAwardClass(awardType, previewType, award);
            }
            else
            {
                throw new NotImplementedException(string.Format("objectType not Implemented : {0}", objectType));
            }
        }

        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(AchievementAwardClass))
            {
                return true;
            }
            else return false;
        }
    }
}

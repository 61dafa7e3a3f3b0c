// Stand-in for the maker's data-collection service, a remote server that is not rebuilt here.
// It keeps what it is sent in a local folder, one JSON line per upload, instead of sending it.
using System;
using System.IO;

namespace DataCollectionService
{
    public static class CollectionService
    {
        public static string Store = Path.Combine(Path.GetTempPath(), "DataCollectionService");

        public static void Upload(string app, string json)
        {
            Directory.CreateDirectory(Store);
            File.AppendAllText(Path.Combine(Store, app + ".jsonl"), json + Environment.NewLine);
        }

        /// <summary>Unix seconds of the last upload from app, 0 if none.</summary>
        public static long LastUpload(string app)
        {
            string path = Path.Combine(Store, app + ".jsonl");
            return File.Exists(path) ? new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeSeconds() : 0;
        }
    }
}

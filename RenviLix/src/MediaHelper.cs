using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RenviLix
{
    /// <summary>
    /// Plays the mini-game MP3 sounds through WPF MediaPlayer, keyed by file name. Each file gets
    /// SupportPlayers players used in turn, so short sounds can overlap. Call on the UI thread.
    /// </summary>
    public class MediaHelper
    {
        /// <summary>
        /// Players is fixed once loaded. Playing holds the players started and not yet ended or
        /// stopped. next is the index of the player PlayAudio uses next.
        /// </summary>
        private class AudioItem
        {
            public List<MediaPlayer> Players = new List<MediaPlayer>();
            public HashSet<MediaPlayer> Playing = new HashSet<MediaPlayer>();
            public bool isRepeat;
            public int next;
        }

        private readonly Dictionary<string, AudioItem> audioItems = new Dictionary<string, AudioItem>();

        public MediaHelper()
        {
        }

        public void LoadAudio(string path, int supportPlayers, bool isRepeat, double volume)
        {
            // A path is loaded only once. Later calls with other counts, repeat flags or volumes
            // are ignored until UnLoadAudio.
            if (audioItems.ContainsKey(path))
                return;
            AudioItem item = new AudioItem() { isRepeat = isRepeat };
            Uri uri = new Uri(System.IO.Path.Combine(AppInfo.BaseDir, "Sound", path), UriKind.Absolute);
            // At least one player is always created, so the modulo in PlayAudio never divides by
            // zero. A count of 0 or -3 gives one player.
            for (int i = 0; i < Math.Max(supportPlayers, 1); i++)
            {
                MediaPlayer player = new MediaPlayer();
                player.Open(uri);
                player.Volume = volume;
                // The handler captures this player, so each player removes only itself from
                // Playing.
                player.MediaEnded += (s, e) =>
                {
                    // A looped sound starts over; any other is done.
                    if (item.isRepeat)
                    {
                        player.Position = TimeSpan.Zero;
                        player.Play();
                    }
                    else
                        item.Playing.Remove(player);
                };
                item.Players.Add(player);
            }
            audioItems[path] = item;
        }

        /// <summary>
        /// A looped sound already playing is left running, not restarted.
        /// </summary>
        public bool PlayAudio(string path, bool isMute)
        {
            if (!audioItems.TryGetValue(path, out AudioItem item))
                return false;
            if (item.isRepeat && item.Playing.Count > 0)
                return true;
            // Players are used in turn. With three players, calls use 0, 1, 2, 0, and the fourth
            // call restarts the first even if it is still sounding.
            MediaPlayer player = item.Players[item.next];
            item.next = (item.next + 1) % item.Players.Count;
            player.IsMuted = isMute;
            player.Position = TimeSpan.Zero;
            player.Play();
            item.Playing.Add(player);
            return true;
        }

        public void StopAudio(string path)
        {
            if (!audioItems.TryGetValue(path, out AudioItem item))
                return;
            foreach (MediaPlayer player in item.Players)
                player.Stop();
            // With Playing empty, a looped sound can be started again by PlayAudio.
            item.Playing.Clear();
        }

        public void MuteAudio(string path, bool mute)
        {
            if (!audioItems.TryGetValue(path, out AudioItem item))
                return;
            // Idle players are muted too. PlayAudio sets IsMuted again from its own argument on
            // each play.
            foreach (MediaPlayer player in item.Players)
                player.IsMuted = mute;
        }

        /// <summary>
        /// Pauses, or with false resumes, only the players that were playing.
        /// </summary>
        public void PauseAudio(string path, bool pause)
        {
            if (!audioItems.TryGetValue(path, out AudioItem item))
                return;
            foreach (MediaPlayer player in item.Playing)
            {
                if (pause)
                    player.Pause();
                else
                    player.Play();
            }
        }

        public void UnLoadAudio()
        {
            foreach (AudioItem item in audioItems.Values)
            {
                foreach (MediaPlayer player in item.Players)
                {
                    player.Stop();
                    player.Close();
                }
            }
            // After this, every path must be loaded again before PlayAudio returns true.
            audioItems.Clear();
        }
    }
}

// Stand-in for the native Superpowered audio player (the C++ SuperpoweredAdvancedAudioPlayer in the Android
// plugin that the game's own SuperpoweredSDK bridge drives): opening succeeds when the file exists, the length
// comes from the MP3's MPEG frames (NLayer), and the play position (ms) advances with the engine clock
// (Time.realtimeSinceStartup) times the playback rate while playing, stopping at the end of the track.
using System;
using System.IO;
using UnityEngine;

namespace Superpowered
{
    public class AdvancedAudioPlayer
    {
        public bool Opened { get; private set; }
        public double DurationMs { get; private set; }
        double positionMs, clock, rate = 1;
        bool playing;

        public bool Open(string path)
        {
            playing = false;
            positionMs = 0;
            DurationMs = 0;
            Opened = File.Exists(path);
            if (Opened)
            {
                try
                {
                    using (var mp3 = new NLayer.MpegFile(path))
                        DurationMs = mp3.Duration.TotalMilliseconds;
                }
                catch (Exception e)
                {
                    Debug.Log("Superpowered: no MPEG frames in " + path + ": " + e.Message);
                }
            }
            Debug.Log("Superpowered: open " + path + (Opened ? " (" + DurationMs + " ms)" : " failed: no such file"));
            return Opened;
        }

        // Folds the time played since the last call into the position.
        void Sync()
        {
            double now = Time.realtimeSinceStartup;
            if (playing)
            {
                positionMs += (now - clock) * 1000.0 * rate;
                if (positionMs >= DurationMs)
                {
                    positionMs = DurationMs;
                    playing = false;
                }
            }
            clock = now;
        }

        public bool Playing { get { Sync(); return playing; } }
        public double PositionMs { get { Sync(); return positionMs; } }

        public void Play()
        {
            Sync();
            playing = Opened && positionMs < DurationMs;
        }

        public void Pause()
        {
            Sync();
            playing = false;
        }

        public void SetPosition(double ms, bool andStop)
        {
            Sync();
            positionMs = Math.Max(0, Math.Min(ms, DurationMs));
            if (andStop)
                playing = false;
        }

        public double PlaybackRate
        {
            get { return rate; }
            set { Sync(); rate = value; }
        }
    }

    // Stand-in for the plugin's Android storage query: the device's storage roots are the folders named by the
    // EXTERNAL_STORAGE setting (one path, or several separated by ':'), answered as file:// addresses joined by '|'.
    public static class AndroidStorage
    {
        public static string SdCardPaths()
        {
            string roots = Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? string.Empty;
            var list = new System.Collections.Generic.List<string>();
            foreach (string root in roots.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
                list.Add(new Uri(System.IO.Path.GetFullPath(root).TrimEnd('/') + "/").AbsoluteUri);
            return string.Join("|", list);
        }
    }
}

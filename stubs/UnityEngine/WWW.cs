// Stand-in for Unity's legacy UnityEngine.WWW: file://, the Android jar:file://<dataPath>!/assets/<file> form (mapped to
// streamingAssetsPath) and http(s) through HttpClient. A pending request is waited on when the game asks isDone, so runs stay deterministic.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task<(byte[] data, string error)> task;
        public string url { get; }
        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://")) task = Get(url);
            else task = Task.FromResult(ReadFile(url));
        }
        static (byte[], string) ReadFile(string url)
        {
            string path = url;
            int jar = url.IndexOf("!/assets/", StringComparison.Ordinal);
            if (url.StartsWith("jar:") && jar >= 0) path = Path.Combine(Application.streamingAssetsPath, url.Substring(jar + 9));
            else if (url.StartsWith("file://")) path = url.Substring(7);
            path = Uri.UnescapeDataString(path);
            try { return (File.ReadAllBytes(path), null); }
            catch (Exception e) { return (null, e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + path : e.Message); }
        }
        static async Task<(byte[], string)> Get(string url)
        {
            try
            {
                using var r = await http.GetAsync(url).ConfigureAwait(false);
                var body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return r.IsSuccessStatusCode ? (body, null) : (body, (int)r.StatusCode + " " + r.ReasonPhrase);
            }
            catch (Exception e) { return (null, e.InnerException?.Message ?? e.Message); }
        }
        public bool isDone { get { if (!task.IsCompleted) task.Wait(TimeSpan.FromSeconds(30)); return task.IsCompleted; } }
        /// <summary>
        /// Only 0 or 1 here; Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress => task.IsCompleted ? 1 : 0;
        public string error => isDone ? task.Result.error : null;
        public byte[] bytes => isDone ? task.Result.data ?? new byte[0] : new byte[0];
        /// <summary>
        /// The downloaded bytes are not decoded: each call gives a new blank 2×2 texture named
        /// after the file, where Unity builds the texture from the image data.
        /// </summary>
        public Texture2D texture => new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
        public AudioClip GetAudioClip() => new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
        public void Dispose() { }
        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }
}

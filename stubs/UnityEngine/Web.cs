// Stand-in for the engine's (UnityEngine) WWW, Caching and AssetBundle: reads file:// URLs and local paths; no network (http gives an error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HashSet<string> cached = new HashSet<string>();
        byte[] data;
        public string url { get; }
        public string error { get; }
        /// <summary>
        /// The constructor loads the whole file at once, so isDone and progress are fixed at
        /// finished, unlike Unity, where WWW loads in the background.
        /// </summary>
        public bool isDone => true;
        public float progress => 1;
        public WWW(string url)
        {
            this.url = url;
            // http and https URLs are never fetched in this stub: error is set and bytes is empty,
            // while Unity downloads them.
            if (url.StartsWith("http://") || url.StartsWith("https://")) { error = "Could not resolve host: " + new Uri(url).Host + " (no network)"; return; }
            var path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
            int hash = path.IndexOf('#');
            if (hash >= 0) path = path.Substring(0, hash);
            try { data = File.ReadAllBytes(path); } catch (Exception e) { error = "Couldn't open file " + path + ": " + e.Message; }
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { var w = new WWW(url); if (w.error == null) cached.Add(url + "@" + version); return w; }
        internal static bool IsCached(string url, int version) => cached.Contains(url + "@" + version);
        public byte[] bytes => data ?? new byte[0];
        public string text => Text(bytes);
        internal static string Text(byte[] b) => b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
        public Texture2D texture { get { var t = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(url) }; t.LoadImage(data); return t; } }
        public AssetBundle assetBundle => data != null ? new AssetBundle { name = Path.GetFileName(url), bytes = data } : null;
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType type)
        {
            if (data == null) return null;
            int rate = 0, ch = 1; long samples = 0;
            var b = data;
            if (b.Length > 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF")
            {
                ch = BitConverter.ToInt16(b, 22); rate = BitConverter.ToInt32(b, 24); int bits = BitConverter.ToInt16(b, 34);
                for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
                    if (Encoding.ASCII.GetString(b, i, 4) == "data") { samples = BitConverter.ToInt32(b, i + 4) / Math.Max(1, ch * bits / 8); break; }
            }
            else if (b.Length > 40 && Encoding.ASCII.GetString(b, 0, 4) == "OggS")
            {
                int id = Find(b, "vorbis", 0);
                if (id > 0) { ch = b[id + 10]; rate = BitConverter.ToInt32(b, id + 11); }
                for (int i = b.Length - 14; i >= 0; i--)
                    if (b[i] == 'O' && b[i + 1] == 'g' && b[i + 2] == 'g' && b[i + 3] == 'S') { samples = BitConverter.ToInt64(b, i + 6); break; }
            }
            if (rate <= 0) return null;
            return AudioClip.Create(Path.GetFileNameWithoutExtension(url), (int)samples, ch, rate, stream);
        }
        static int Find(byte[] b, string s, int from)
        {
            var k = Encoding.ASCII.GetBytes(s);
            for (int i = from; i + k.Length <= b.Length; i++) { int j = 0; while (j < k.Length && b[i + j] == k[j]) j++; if (j == k.Length) return i; }
            return -1;
        }
        public void Dispose() => data = null;
    }

    public static class Caching
    {
        public static bool ready => true;
        public static long spaceFree => 4L << 30;
        public static bool MarkAsUsed(string url, int version) => WWW.IsCached(url, version);
    }

    public class AssetBundle : Object
    {
        internal byte[] bytes;
        public void Unload(bool unloadAllLoadedObjects) => dead = true;
    }
}

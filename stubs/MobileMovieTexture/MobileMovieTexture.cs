// Stand-in for Mobile Movie Texture (MMT.MobileMovieTexture): plays a movie file for its length in simulated time.
// The file under StreamingAssets stands in for the movie: a text file holding its duration in seconds.
using System.Globalization;
using System.IO;
using UnityEngine;

namespace MMT
{
    public class MobileMovieTexture : MonoBehaviour
    {
        public delegate void OnFinished(MobileMovieTexture sender);
        public event OnFinished onFinished;

        public string Path { get; set; }
        public bool PlayAutomatically { get; set; } = true;
        public bool ScanDuration { get; set; } = true;
        public bool SeekKeyFrame { get; set; }
        public int LoopCount { get; set; } = -1;
        public bool Pause { get; set; }
        public bool IsPlaying { get; private set; }
        public double Duration { get; private set; }
        public Material[] MovieMaterial { get; } = { new Material(Shader.Find("Color Space/YCrCbtoRGB")) { name = "MovieMaterial" } };

        double position;
        int loopsDone;
        readonly Texture2D frame = new Texture2D(1, 1) { name = "MovieFrame" };

        public double PlayPosition
        {
            get { return position; }
            set { position = Mathf.Clamp((float)value, 0, (float)Duration); }
        }

        void Start() { if (PlayAutomatically && !string.IsNullOrEmpty(Path)) Play(); }

        public void Play()
        {
            string file = System.IO.Path.Combine(Application.streamingAssetsPath, Path ?? "");
            if (!File.Exists(file) || !double.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
            {
                Debug.LogError("MobileMovieTexture: could not open " + file);
                IsPlaying = false;
                return;
            }
            Duration = seconds;
            position = 0;
            loopsDone = 0;
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
            position = 0;
        }

        /// <summary>
        /// This gives the material one 1×1 texture as its main texture. The real plugin sets the Y,
        /// Cr and Cb plane textures of the decoded frame.
        /// </summary>
        public void SetTextures(Material material) { material.mainTexture = frame; }

        public void RemoveTextures(Material material) { if (material.mainTexture == frame) material.mainTexture = null; }

        // LoopCount -1 loops forever, n plays n more times after the first.
        void Update()
        {
            if (!IsPlaying || Pause) return;
            position += Time.deltaTime;
            if (position < Duration) return;
            if (LoopCount < 0 || loopsDone < LoopCount)
            {
                loopsDone++;
                position = Duration > 0 ? position % Duration : 0;
                return;
            }
            position = Duration;
            IsPlaying = false;
            if (onFinished != null) onFinished(this);
        }
    }
}

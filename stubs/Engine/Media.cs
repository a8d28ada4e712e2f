// Stands in for the game engine's media types: textures (real PNG through StbImageWriteSharp / StbImageSharp), sprites, materials, text assets, fonts, GUI, lights and audio.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Keeps an RGBA pixel buffer, bottom row first like the engine.</summary>
    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new byte[w * h * 4];
        }

        /// <summary>Nothing is drawn, so the area read from RenderTexture.active is plain opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = Math.Max(0, destY); y < Math.Min(height, destY + h); y++)
            {
                for (int x = Math.Max(0, destX); x < Math.Min(width, destX + w); x++)
                {
                    int i = (y * width + x) * 4;
                    pixels[i] = 0;
                    pixels[i + 1] = 0;
                    pixels[i + 2] = 0;
                    pixels[i + 3] = 255;
                }
            }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] topDown = FlipRows(pixels, width, height);
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(topDown, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>Decodes a PNG or JPG and takes its size; false when the data is not an image.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            pixels = FlipRows(image.Data, image.Width, image.Height);
            return true;
        }

        static byte[] FlipRows(byte[] source, int w, int h)
        {
            var result = new byte[w * h * 4];
            int row = w * 4;
            for (int y = 0; y < h; y++)
            {
                Buffer.BlockCopy(source, y * row, result, (h - 1 - y) * row, row);
            }
            return result;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is normalized (0..1 of the rect), as in the engine.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                rect = rect,
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        /// <summary>Stand-in: the engine builds materials from a shader.</summary>
        public Material() { }

        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    public class Font : Object
    {
        public Font() { }
    }

    /// <summary>Nothing is drawn: labels go nowhere.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>Stand-in factory: a blank clip of that length in seconds.</summary>
        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    /// <summary>
    /// No sound: keeps what plays. isPlaying holds while the clip's length has not passed in scaled
    /// time since Play (paused time aside), or for ever with loop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        bool started;
        bool paused;
        float startTime;
        float pauseTime;

        /// <summary>Stand-in reader: the last clip given to PlayOneShot.</summary>
        public AudioClip lastOneShotClip { get; private set; }
        /// <summary>Stand-in reader: the game time of the last PlayOneShot.</summary>
        public float lastOneShotTime { get; private set; }
        /// <summary>Stand-in reader: how many times PlayOneShot was called.</summary>
        public int oneShotCount { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (!started || paused || clip == null)
                {
                    return false;
                }
                return loop || Time.time - startTime < clip.length;
            }
        }

        public void Play()
        {
            started = clip != null;
            paused = false;
            startTime = Time.time;
        }

        public void Stop()
        {
            started = false;
            paused = false;
        }

        public void Pause()
        {
            if (started && !paused)
            {
                paused = true;
                pauseTime = Time.time;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startTime += Time.time - pauseTime;
            }
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShotClip = clip;
            lastOneShotTime = Time.time;
            oneShotCount++;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values set on it; GetFloat is false for a name never set.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

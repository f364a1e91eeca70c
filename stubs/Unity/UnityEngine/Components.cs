// Stand-in for the Unity engine's built-in components and assets (Camera, Canvas, CanvasGroup, renderers,
// Animator, AudioSource, ParticleSystem, Texture2D with real pixels through StbImageSharp, Sprite,
// RenderTexture, Graphics). Nothing is drawn: they keep the values scripts set. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Takes whatever camera FindObjectOfType returns. Unity's Camera.main gives only an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        // A plain projection: the screen's centre looks down +z from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            return new Vector3(Screen.width / 2f + local.x, Screen.height / 2f + local.y, local.z);
        }
        public void Render() { }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public static void ForceUpdateCanvases() { }
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        /// <summary>
        /// The property name is ignored, so every call sets color. Unity sets only the named shader
        /// property.
        /// </summary>
        public void SetColor(string name, Color value) => color = value;
    }
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new();
        public int sortingOrder { get; set; }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new();
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => parameters["state"] = stateName;
    }

    public class AudioClip : Object { public float length { get; set; } }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause. In Unity it turns false by itself when a clip
        /// that doesn't loop ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
        public void Clear(bool withChildren = true) { }
        public void Pause(bool withChildren = true) => isPlaying = false;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Keeps its pixels as RGBA bytes, rows from the top; LoadImage decodes PNG/JPG, EncodeToPNG/JPG encode.</summary>
    public class Texture2D : Texture
    {
        internal byte[] pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new byte[Math.Max(width, 0) * Math.Max(height, 0) * 4];
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try
            {
                var image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width; height = image.Height; pixels = image.Data;
                return true;
            }
            catch (Exception)
            {
                // The engine shows a red question-mark texture for data it cannot decode.
                width = 8; height = 8; pixels = new byte[8 * 8 * 4];
                return false;
            }
        }
        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
        // The engine counts y from the bottom row.
        int Index(int x, int y) => (Math.Clamp(height - 1 - y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)) * 4;
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here. Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { int i = Index(x, y); return new Color32(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]); }
        public void SetPixel(int x, int y, Color color) { int i = Index(x, y); Color32 c = color; pixels[i] = c.r; pixels[i + 1] = c.g; pixels[i + 2] = c.b; pixels[i + 3] = c.a; }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }
        public Color[] GetPixels() => GetPixels(0, 0, width, height);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        /// <summary>
        /// Does nothing, because the pixels are already read and written directly.
        /// makeNoLongerReadable is ignored, so GetPixels keeps working where Unity would throw.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        internal void ResizeFrom(Texture2D source)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    SetPixel(x, y, source.GetPixel(x * source.width / Math.Max(width, 1), y * source.height / Math.Max(height, 1)));
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
    }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public static class Graphics
    {
        public static bool ConvertTexture(Texture src, Texture dst)
        {
            // Only a pair of Texture2D is copied, by nearest-neighbour sampling. Other textures
            // are left as they are, yet true is still returned.
            if (src is Texture2D s && dst is Texture2D d) d.ResizeFrom(s);
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
}

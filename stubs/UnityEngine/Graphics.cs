// Stand-in for the Unity engine: sprites, textures, renderers, camera, UI, sound and particles,
// holding only the members the game's scripts call and keeping what they are given, so the host can
// read it. Nothing is drawn or heard. Not Unity's code; see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Point }
    public enum TextureWrapMode { Clamp }
    public enum SpriteMaskInteraction { None, VisibleInsideMask }
    public enum ParticleSystemGradientMode { Gradient, RandomColor }

    /// <summary>
    /// Keeps its pixels, row by row from the bottom.
    /// </summary>
    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return block;
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, textureRect = rect };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public SpriteMaskInteraction maskInteraction;
    }

    public class Camera : Behaviour
    {
        public float aspect;
        public float orthographicSize;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// The names of the clips played, in order, for the host to show.
        /// </summary>
        public static readonly List<string> played = new List<string>();

        public void PlayOneShot(AudioClip clip) => played.Add(clip.name);
    }

    public class Gradient
    {
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient startColor;
        Vector3 shapePosition;

        public int particleCount;

        /// <summary>
        /// Each Emit's shape position, count and colours, for the host to read.
        /// </summary>
        public readonly List<(Vector3 position, int count, MinMaxGradient colors)> bursts = new List<(Vector3, int, MinMaxGradient)>();

        public MainModule main => new MainModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };

        public void Emit(int count)
        {
            particleCount += count;
            bursts.Add((shapePosition, count, startColor));
        }

        public struct MainModule
        {
            internal ParticleSystem system;

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;

            public Vector3 position
            {
                get { return system.shapePosition; }
                set { system.shapePosition = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public ParticleSystemGradientMode mode;

            public MinMaxGradient(Gradient gradient)
            {
                this.gradient = gradient;
                mode = ParticleSystemGradientMode.Gradient;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;

        /// <summary>
        /// How the host wires a response, as the inspector does.
        /// </summary>
        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

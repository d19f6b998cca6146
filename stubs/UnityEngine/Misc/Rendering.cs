// Stands in for Unity's engine: renderers, particles and blank graphics assets (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        private float m_startTime = -1f;

        public float duration = 1f;

        // The effect counts as playing from the first query for its duration.
        public bool IsAlive()
        {
            if (m_startTime < 0f)
            {
                m_startTime = Time.time;
            }
            return Time.time - m_startTime < duration;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Always returns a new named shader, even for an unknown name, where Unity gives null.
            return new Shader { name = name };
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Shader shader;
        public Color color = Color.white;
        public bool enableInstancing;

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetTexture(string name, Texture value)
        {
            m_textures[name] = value;
        }

        public Texture GetTexture(string name) => m_textures.TryGetValue(name, out Texture value) ? value : null;
    }
}

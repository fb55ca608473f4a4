// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer, LineRenderer, TrailRenderer, Material,
// Texture and ParticleSystem (Unity engine): they hold their properties and draw nothing. A particle system
// counts as alive for its duration and its particles' lifetime after Play (Unity's defaults, 5 s each).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture()
        {
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private Texture m_mainTexture;

        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);

        internal Material()
        {
        }

        public Color color
        {
            get
            {
                Color c;
                return m_colors.TryGetValue("_Color", out c) ? c : Color.white;
            }
            set { m_colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return m_mainTexture; }
            set { m_mainTexture = value; }
        }

        public void SetColor(string propertyName, Color color)
        {
            m_colors[propertyName] = color;
        }
    }

    /// <summary>
    /// The first read of material makes a new blank Material, whereas Unity's getter gives an
    /// instance copied from the renderer's shared material.
    /// </summary>
    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material m_material;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Material material
        {
            get
            {
                if (m_material == null)
                {
                    m_material = new Material();
                }
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Color m_startColor = Color.white;
        private Color m_endColor = Color.white;

        public void SetColors(Color start, Color end)
        {
            m_startColor = start;
            m_endColor = end;
        }
    }

    public class ParticleSystem : Component
    {
        private const float Duration = 5f;
        private const float StartLifetime = 5f;

        private float m_aliveUntil = float.NegativeInfinity;
        private float m_playbackSpeed = 1f;

        /// <summary>
        /// playbackSpeed is only stored; IsAlive's timing ignores it, whereas in Unity a faster
        /// playback ends the system sooner.
        /// </summary>
        public float playbackSpeed
        {
            get { return m_playbackSpeed; }
            set { m_playbackSpeed = value; }
        }

        public void Play()
        {
            m_aliveUntil = Time.time + Duration + StartLifetime;
        }

        // Stops emitting; the particles already out live on.
        public void Stop()
        {
            m_aliveUntil = System.Math.Min(m_aliveUntil, Time.time + StartLifetime);
        }

        public bool IsAlive()
        {
            return Time.time < m_aliveUntil;
        }
    }
}

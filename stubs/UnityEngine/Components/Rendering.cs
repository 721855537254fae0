// Stand-in for Unity's rendering components (Renderer, Material, Shader, ParticleSystem, Animation,
// CanvasRenderer, LineRenderer, Canvas), written from this project's callers, with no renderer: they keep values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader(string name)
        {
            this.name = name;
        }

        /// <summary>The shader of that name; every name exists, the same name gives the same shader.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Unlike Unity, which gives null for a shader it cannot find, this stub makes one for
            // any name.
            if (!shaders.TryGetValue(name, out shader) || shader == null)
            {
                shaders[name] = shader = new Shader(name);
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        // The renderer this material was instanced for by Renderer.material.
        internal Renderer owner;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader { get; set; }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }

        /// <summary>Like Unity: the first access copies the shared material for this renderer alone.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)", owner = this };
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        float startWidth = 1f, endWidth = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref positions, count);
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        /// <summary>World box around the points (the line's width is not counted).</summary>
        public Bounds bounds
        {
            get
            {
                if (positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Bounds box = new Bounds(WorldPoint(positions[0]), Vector3.zero);
                foreach (Vector3 point in positions) box.Encapsulate(WorldPoint(point));
                return box;
            }
        }

        Vector3 WorldPoint(Vector3 point)
        {
            return useWorldSpace ? point : Collider.LocalToWorld(transform, point);
        }
    }

    public class ParticleSystem : Component
    {
        bool playing;

        public float time { get; set; }

        public void Play()
        {
            playing = true;
        }
    }

    public enum QueueMode
    {
        PlayNow
    }

    public enum PlayMode
    {
        StopAll
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public float normalizedTime { get; set; }
    }

    /// <summary>Records what is played; nothing is animated.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;

        public AnimationClip clip { get; set; }
        /// <summary>
        /// Stays true until Stop, because nothing advances time here; in Unity a non-looping clip
        /// stops playing when it ends.
        /// </summary>
        public bool isPlaying { get { return playing != null; } }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                // Any name gets a state here, even one with no clip; Unity gives null.
                if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
                return state;
            }
        }

        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            // The queue and mode arguments are ignored, and the name's own state is returned,
            // where Unity returns a new copy of it.
            playing = animation;
            return this[animation];
        }

        public void Stop()
        {
            playing = null;
        }
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }
    }

    public class Canvas : Behaviour { }
}

// Engine stand-in: plain records for rendering, animation, sound, particles, UI, timelines, video
// and tilemaps. They keep what the scripts set and change nothing else; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>Stand-in only: the sprite's size in world units (blank art).</summary>
        public Vector2 size = Vector2.one;
        public Bounds bounds => new Bounds(Vector3.zero, size);
    }
    public class Texture2D : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = sprite == null ? Vector2.zero : sprite.size;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public int positionCount;
        /// <summary>
        /// Does nothing here, so no points are kept and positionCount changes only when a script
        /// sets it; in Unity this call sets the line's vertices.
        /// </summary>
        public void SetPositions(Vector3[] points) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>Stand-in only: the triggers set so far.</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) { triggers.Add(name); }
        /// <summary>Stand-in only: the events of its clip, set by the scene.</summary>
        public AnimationEvent[] events = new AnimationEvent[0];
        internal float playedTime;

        /// <summary>Runs the clip on by dt and sends each event it passes to the object.</summary>
        internal void Advance(float dt)
        {
            float before = playedTime;
            playedTime += dt;
            foreach (AnimationEvent e in events)
                if (e.time >= before && e.time < playedTime) Engine.Send(gameObject, e.functionName, new object[0]);
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>Stand-in only: how often Play was called.</summary>
        public int playCount;
        public bool Play() { playCount++; return true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        /// <summary>Stand-in only: how often Play was called.</summary>
        public int playCount;
        /// <summary>
        /// isPlaying stays true until Stop, even with no clip, whereas in Unity it turns false when
        /// a clip that does not loop comes to its end.
        /// </summary>
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() { isPlaying = false; }
    }

    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Circle, Edge }

    /// <summary>Particles are records: the modules are structs that write through to the system.</summary>
    /// <summary>Plays from the start, as on awake, until a script stops it; physics sends its
    /// collisions.</summary>
    public class ParticleSystem : Component
    {
        internal int maxParticlesValue = 1000;
        internal Vector3 shapeScale = Vector3.one, shapePosition = Vector3.zero;
        internal float shapeRadius = 1f;
        internal ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        internal float rateOverTimeValue = 10f;
        internal Burst[] bursts = new Burst[0];
        internal float sizeMultiplierValue = 1f;
        internal Color lifetimeColor = Color.white;
        /// <summary>
        /// Nothing is emitted here: the list stays empty until SetParticles fills it, unlike Unity,
        /// which spawns particles at the emission rate while the system plays.
        /// </summary>
        Particle[] live = new Particle[0];
        public bool isPlaying { get; private set; } = true;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, live.Length);
            Array.Copy(live, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            var kept = new List<Particle>();
            for (int i = 0; i < size; i++) if (particles[i].remainingLifetime > 0f) kept.Add(particles[i]);
            live = kept.ToArray();
        }

        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
        }

        public struct Burst
        {
            public int count;
            /// <summary>
            /// The time argument is dropped here, unlike Unity's Burst, which keeps it.
            /// </summary>
            public Burst(float time, int count) { this.count = count; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get => ps.maxParticlesValue; set => ps.maxParticlesValue = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
            public Vector3 position { get => ps.shapePosition; set => ps.shapePosition = value; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
            public ParticleSystemShapeType shapeType { get => ps.shapeType; set => ps.shapeType = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTimeValue; set => ps.rateOverTimeValue = value.constant; }
            public Burst GetBurst(int index) => ps.bursts[index];
            public void SetBurst(int index, Burst burst) { ps.bursts[index] = burst; }
            public void SetBursts(Burst[] bursts) { ps.bursts = (Burst[])bursts.Clone(); }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public float sizeMultiplier { get => ps.sizeMultiplierValue; set => ps.sizeMultiplierValue = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient color { get => ps.lifetimeColor; set => ps.lifetimeColor = value.color; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color value) => new MinMaxGradient { color = value };
        }
    }

    /// <summary>The 3D body; only its rotation is used (MoveRotation turns the transform).</summary>
    public class Rigidbody : Component
    {
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Text : Graphic
    {
        public string text = string.Empty;
    }
    public class Image : Graphic { }
    public class RawImage : Graphic { }
    public class InputField : Behaviour
    {
        public string text = string.Empty;
        /// <summary>
        /// Does nothing here; in Unity it gives the field focus.
        /// </summary>
        public void Select() { }
    }
    public class Outline : Behaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>A timeline that "plays" for its duration (0 unless set) and then stops.</summary>
    public class PlayableDirector : Behaviour
    {
        public double duration;
        float startedAt = -1f;
        public void Play() { startedAt = Time.time; }
        public PlayState state => startedAt >= 0f && Time.time - startedAt < duration ? PlayState.Playing : PlayState.Paused;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Prepare() { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    /// <summary>Tiles on unit cells, the cell's corner at its integer coordinates.</summary>
    public class Tilemap : Component
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase t) ? t : null;
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position;
            // Cells are always one unit here, and the transform's rotation and scale are ignored,
            // unlike Unity, which uses the grid's cell size and layout.
            return new Vector3Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y), Mathf.FloorToInt(local.z));
        }
    }
}

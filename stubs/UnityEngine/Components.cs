// Stand-in for the Unity 4 engine (UnityEngine): renderers, materials, text, sound, cameras, colliders and animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// Here the string only names the material; Unity's constructor of this form reads it as
        /// shader source.
        /// </summary>
        public Material(string name) { this.name = name; }

        /// <summary>A copy of source, as a renderer's own instance of it.</summary>
        public Material(Material source)
        {
            name = source.name + " (Instance)";
            color = source.color;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string property, Texture texture) { _properties[property] = texture; }
        public Texture GetTexture(string property) { return _properties.TryGetValue(property, out object v) ? (Texture)v : null; }
        public void SetTextureOffset(string property, Vector2 offset) { _properties[property + " offset"] = offset; }
        public void SetTextureScale(string property, Vector2 scale) { _properties[property + " scale"] = scale; }
        public void SetFloat(string property, float value) { _properties[property] = value; }
        public float GetFloat(string property) { return _properties.TryGetValue(property, out object v) ? (float)v : 0; }
    }

    public class Renderer : Component
    {
        public Material[] materials;
        bool _instanced;

        /// <summary>The first material; on first use the renderer gets its own copy of it.</summary>
        public Material material
        {
            get
            {
                if (!_instanced) materials[0] = new Material(materials[0]);
                _instanced = true;
                return materials[0];
            }
            set { materials[0] = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) { Engine.sounds.Add(clip.name + " at " + volume); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Any enabled camera counts here; Unity's Camera.main takes only a camera tagged
                // MainCamera.
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera))) if (c.enabled) return c;
                return null;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>An axis-aligned box of size around its object's position plus center.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest box that the segment from start to end crosses.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = 2;
            Vector3 d = end - start;
            // Only box colliders are tested in this stub; Unity tests every collider shape.
            foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)))
            {
                Vector3 min = box.transform.position + box.center - box.size * 0.5f;
                float enter = 0, exit = 1;
                for (int i = 0; i < 3; i++)
                {
                    float lo = min[i], hi = lo + box.size[i];
                    if (System.Math.Abs(d[i]) < 1e-6f)
                    {
                        if (start[i] < lo || start[i] > hi) enter = 2;
                        continue;
                    }
                    float a = (lo - start[i]) / d[i], b = (hi - start[i]) / d[i];
                    enter = System.Math.Max(enter, System.Math.Min(a, b));
                    exit = System.Math.Min(exit, System.Math.Max(a, b));
                }
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>Clips by name with a length; one that does not loop stops playing after it.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, float> _lengths = new Dictionary<string, float>();
        public string playing;
        float _startTime;

        /// <summary>For the level: a clip of that length in seconds, infinity for one that loops.</summary>
        public void AddClip(string name, float length) { _lengths[name] = length; }

        public bool Play(string name)
        {
            if (!_lengths.ContainsKey(name))
            {
                Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            playing = name;
            _startTime = Time.time;
            return true;
        }

        /// <summary>
        /// Switches at once and ignores fadeLength, unlike Unity, which blends over that time.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public void Stop() { playing = null; }
        public bool IsPlaying(string name) { return playing == name && name != null && Time.time - _startTime < _lengths[name]; }
    }
}

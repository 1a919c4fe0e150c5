// Stand-in for Unity's built-in components and assets (camera, collider, renderers, animator, audio, canvas). Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    // Perspective only; the viewport is the 1080 x 1920 screen; z is the distance in front of the camera.
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;
        float TanHalf => (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // The first active, enabled camera whose object is tagged "MainCamera".
        public static Camera main => EngineLoop.Objects(true).FindAll(go => go.tag == "MainCamera").ConvertAll(go => go.GetComponent<Camera>()).Find(c => c != null && c.enabled);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = v.z * TanHalf;
            return new Vector3(0.5f + 0.5f * v.x / (h * aspect), 0.5f + 0.5f * v.y / h, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = p.z * TanHalf;
            return transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2f * h * aspect, (p.y - 0.5f) * 2f * h, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => Vector3.Scale(WorldToViewportPoint(position), new Vector3(Screen.width, Screen.height, 1f));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    // A sphere of this radius around the object's world position.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public float radius { get; set; } = 0.5f;
    }

    // material and materials hand out this renderer's own copies, made on first read, as the engine does.
    public class Renderer : Component
    {
        Material[] m_materials = new Material[1];
        [System.NonSerialized] bool m_owned;

        public Material material
        {
            get => materials[0];
            set => m_materials[0] = value;
        }

        public Material[] materials
        {
            get
            {
                if (!m_owned) m_materials = System.Array.ConvertAll(m_materials, m => m == null ? null : new Material(m));
                m_owned = true;
                return (Material[])m_materials.Clone();
            }
            set => m_materials = (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public Material()
        {
        }

        public Material(Material source)
        {
            m_name = source.m_name;
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
        }

        public void SetTextureOffset(string name, Vector2 value) => m_offsets[name] = value;
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    // Nothing animates.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName)
        {
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    // isPlaying stays true for the clip's length of scaled time, or forever when looping.
    public class AudioSource : Behaviour
    {
        [System.NonSerialized] double m_end = -1.0;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying => m_end >= 0.0 && clip != null && (loop || Time.s_time < m_end);
        public void Play() => m_end = Time.s_time + (clip == null ? 0f : clip.length);
        public void Stop() => m_end = -1.0;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

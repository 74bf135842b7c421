// Stand-in for the Unity engine's asset types (not the engine): ScriptableObject, TextAsset, Sprite, AudioClip, Material, Mesh -- plain named objects that draw and play nothing.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SendCreated(so);
            return so;
        }

        // Unity sends Awake and OnEnable to a ScriptableObject when it is created or loaded.
        internal static void SendCreated(ScriptableObject so)
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                var m = Engine.FindMessage(so.GetType(), message);
                if (m == null || m.GetParameters().Length != 0)
                {
                    continue;
                }
                try
                {
                    m.Invoke(so, null);
                }
                catch (Exception ex)
                {
                    Engine.ReportException(so.GetType().Name + "." + message, ex);
                }
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(50f, 50f);
        public float pixelsPerUnit { get; set; } = 100f;
    }

    public class AudioClip : Object
    {
        // 0 = unknown length: a source playing it keeps playing until stopped.
        public float length { get; set; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Mesh : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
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
}

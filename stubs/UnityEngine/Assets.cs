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
        public override string ToString() => m_Text;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        public Material()
        {
        }
    }
}

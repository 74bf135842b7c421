// Stand-in for the Unity engine's Android bridge (not the engine): the stand-in device has no other app installed -- getLaunchIntentForPackage answers null and starting a null intent throws.
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        // An object-valued call answers a new object, except getLaunchIntentForPackage: no such app.
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (methodName != "getLaunchIntentForPackage" && typeof(ReturnType) == typeof(AndroidJavaObject))
            {
                return (ReturnType)(object)new AndroidJavaObject(methodName);
            }
            return default;
        }

        // A call given a null object (startActivity(null)) throws, as Java would.
        public void Call(string methodName, params object[] args)
        {
            if (args == null || Array.IndexOf(args, null) >= 0)
            {
                throw new AndroidJavaException("java.lang.NullPointerException: " + methodName + " was given null");
            }
        }

        // A static object field (currentActivity) answers a new object; other fields default.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject(fieldName);
            }
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

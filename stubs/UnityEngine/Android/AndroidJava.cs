// Stands in for Unity's engine: the Android Java bridge; each call is logged, none reaches a device.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private string m_name;

        /// <summary>The object name of the last showVideo the activity received and that is not answered yet.</summary>
        public static string PendingVideo;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_name = className.Substring(className.LastIndexOf('.') + 1);
        }

        public void Call(string methodName, params object[] args)
        {
            Log(methodName, args);
            if (methodName == "showVideo")
            {
                PendingVideo = (string)args[0];
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return default;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return default;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) != typeof(AndroidJavaObject))
            {
                return default;
            }
            return (T)(object)new AndroidJavaObject("") { m_name = m_name + "." + fieldName };
        }

        public void Dispose()
        {
        }

        private void Log(string methodName, object[] args)
        {
            Debug.Log("[Android] " + m_name + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null")) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

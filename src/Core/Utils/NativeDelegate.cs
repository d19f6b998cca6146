/*
 * Creates a uniquely named GameObject for each callback so that native code can address it by
 * name. Each string message it receives is passed to that callback in a Hashtable under the key
 * "message".
 */
using System;
using System.Collections;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// A named object the native side reports back to by name (UnitySendMessage).
    /// </summary>
    public class NativeDelegate : MonoBehaviour
    {
        private static int s_count;
        private Action<Hashtable> m_callback;

        public static NativeDelegate CreateNativeDelegate(Action<Hashtable> callback)
        {
            s_count++;
            // The static counter produces the names NativeDelegate1, NativeDelegate2 and so on for
            // the life of the process.
            NativeDelegate nativeDelegate = new GameObject("NativeDelegate" + s_count).AddComponent<NativeDelegate>();
            nativeDelegate.m_callback = callback;
            return nativeDelegate;
        }

        public void OnNativeCallback(string message)
        {
            m_callback(new Hashtable { { "message", message } });
        }
    }
}

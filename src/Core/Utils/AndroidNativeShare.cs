/*
 * Shares a URL or a JPEG image through a static Java class on Android. Each public call reloads
 * that class, gets the name of a native delegate object wrapping one shared empty callback, and
 * passes that name and the content to a static Java method.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Core.Utils
{
    public class AndroidNativeShare
    {
        private static AndroidJavaClass s_androidCls;
        private static Action<Hashtable> s_callback;
        
        private static void CreateNativeClass()
        {
            s_androidCls = new AndroidJavaClass("com.kwaleeplugins.nativeshare.Sharing");
        }

        public static void PostUrl(string url, string message)
        {
            string objName = CommonInit();
            s_androidCls.CallStatic("PostURL", objName, url);
        }

        public static void PostImage(string url, byte[] encJpgImage)
        {
            //save image to persistent storage
            string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".jpg");
            // The file name has one-second resolution, so two images shared within the same second
            // get the same path and the later write replaces the earlier one.
            System.IO.File.WriteAllBytes(path, encJpgImage);
            
            //call android function to share the image
            string objName = CommonInit();
            s_androidCls.CallStatic("PostImage", objName, url, path);
        }

        private static string CommonInit()
        {
            CreateNativeClass();

            // The empty callback is built once and reused across calls.
            if (s_callback == null) //doesn't care the contents within callback
                s_callback = args =>
                {
                };

            return NativeDelegate.CreateNativeDelegate(s_callback).name;
        }
    }
}

/*
 * Formats analytics events into single console lines through Unity's Debug.Log. The one-parameter
 * SendEvent wraps its pair in a Param and forwards to the params form, which appends the pairs in
 * the order given. SendAdEvent logs ad events in a shorter form that carries no parameters.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Core.Analytics
{
    /// <summary>
    /// Sends an event to the analytics back-ends; here the one back-end is the console, one line
    /// per event: "[Analytics] name key=value ...".
    /// </summary>
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public object value;

            public Param()
            {
            }

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string name, string paramName, object value)
        {
            SendEvent(name, new Param(paramName, value));
        }

        public static void SendEvent(string name, params Param[] parameters)
        {
            StringBuilder line = new StringBuilder("[Analytics] ").Append(name);
            foreach (Param param in parameters)
            {
                // Converting with the invariant culture keeps numbers the same on any device
                // locale, so 1.5f logs as 1.5 and never as 1,5. A null value appends an empty
                // string after the equals sign.
                line.Append(' ').Append(param.name).Append('=').Append(Convert.ToString(param.value, CultureInfo.InvariantCulture));
            }
            Debug.Log(line.ToString());
        }

        public static void SendAdEvent(string name)
        {
            Debug.Log("[Analytics] ad event " + name);
        }
    }
}

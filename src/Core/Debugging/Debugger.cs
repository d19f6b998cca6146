/*
 * Routes log messages to Unity's console by severity and renders a server response Hashtable as
 * indented text. ServerObjectAsString starts the recursive Append. Append writes each dictionary
 * entry or list item on its own line and adds two spaces of indent per nested level.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Core.Debugging
{
    public static class Debugger
    {
        public enum Severity
        {
            INFO,
            ERROR
        }

        public static void Init(Type systemsEnum)
        {
            // Messages are not filtered by system here, so there is nothing to register.
        }

        public static void Log(string message, Severity severity)
        {
            if (severity == Severity.ERROR)
            {
                Debug.LogError(message);
            }
            else
            {
                Debug.Log(message);
            }
        }

        public static string ServerObjectAsString(Hashtable obj, int indent)
        {
            StringBuilder builder = new StringBuilder();
            Append(builder, obj, indent);
            return builder.ToString();
        }

        /// <summary>
        /// Dictionaries are tested before lists, so a value that is both prints as key/value pairs.
        /// Any other value, scalars included, is appended through its ToString. Example: {a: [1,
        /// 2]} at indent 0 gives "\na: " followed by "\n  - 1\n  - 2".
        /// </summary>
        private static void Append(StringBuilder builder, object value, int indent)
        {
            IDictionary dictionary = value as IDictionary;
            IList list = value as IList;
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    builder.Append('\n').Append(' ', indent).Append(entry.Key).Append(": ");
                    Append(builder, entry.Value, indent + 2);
                }
            }
            else if (list != null)
            {
                foreach (object item in list)
                {
                    builder.Append('\n').Append(' ', indent).Append("- ");
                    Append(builder, item, indent + 2);
                }
            }
            else
            {
                builder.Append(value);
            }
        }
    }
}

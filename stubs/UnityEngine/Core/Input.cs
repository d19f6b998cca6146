// Stands in for Unity's engine: Input, fed by the host (EngineHost.PressMouse/PressKey/Acceleration).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        public static Vector3 mousePosition => EngineHost.MousePosition;

        public static Vector3 acceleration => EngineHost.Acceleration;

        /// <summary>
        /// A key counts as held only in the frame of its press, like GetKeyDown, while Unity's
        /// GetKey stays true until release.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_down.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);

        /// <summary>
        /// Buttons other than 0 always read false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && GetKey(KeyCode.Mouse0);

        public static bool GetMouseButtonDown(int button) => button == 0 && GetKeyDown(KeyCode.Mouse0);

        public static bool GetMouseButtonUp(int button) => button == 0 && GetKeyUp(KeyCode.Mouse0);

        // A press lasts one frame; the release is seen the frame after.
        internal static void BeginFrame()
        {
            s_up.Clear();
            s_up.UnionWith(s_down);
            s_down.Clear();
            s_down.UnionWith(s_pending);
            s_pending.Clear();
        }

        internal static void Reset()
        {
            s_pending.Clear();
            s_down.Clear();
            s_up.Clear();
        }
    }
}

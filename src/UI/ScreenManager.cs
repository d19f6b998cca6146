/*
 * Treats m_screens as a bottom-to-top list whose last element is the top screen. Each change is
 * mirrored in the scene through Create, which instantiates a prefab under the root canvas, and
 * Remove, which hides and destroys a screen. Screens created before SetRootCanvas is called are
 * parented to this object instead. Log prints the whole list after each change.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The stack of screen instances. The screen under a pushed one is deactivated until it is on
    /// top again; replaced and popped screens are destroyed.
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        /// <summary>
        /// Returned by GetCanvasResolution when no canvas is set, when its transform is not a
        /// RectTransform, or when its rect width is zero.
        /// </summary>
        private static readonly Vector2 REFERENCE_RESOLUTION = new Vector2(1080f, 1920f);

        private readonly List<Screen> m_screens = new List<Screen>();
        private Canvas m_rootCanvas;

        public void SetRootCanvas(Canvas canvas)
        {
            m_rootCanvas = canvas;
        }

        public Screen GetCurrentScreen()
        {
            return m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
        }

        public Vector2 GetCanvasResolution()
        {
            RectTransform rect = m_rootCanvas != null ? m_rootCanvas.transform as RectTransform : null;
            return rect != null && rect.rect.width > 0f ? new Vector2(rect.rect.width, rect.rect.height) : REFERENCE_RESOLUTION;
        }

        /// <summary>
        /// With pushBehind the new screen goes under the current one and waits there, inactive.
        /// </summary>
        public Screen PushScreen(Screen prefab, bool pushBehind = false)
        {
            Screen top = GetCurrentScreen();
            // The old top is hidden but kept in the list, so PopScreen can show it again.
            if (top != null && !pushBehind)
            {
                top.gameObject.SetActive(false);
            }
            Screen screen = Create(prefab);
            // When there is a top screen, the new one stays inactive and takes the top's sibling
            // index so it draws beneath it (top at index 2: the new screen takes 2 and the top
            // moves to 3); it also sits just below the top in the list. On an empty stack the new
            // screen is simply added as the top.
            if (top != null && pushBehind)
            {
                screen.gameObject.SetActive(false);
                screen.transform.SetSiblingIndex(top.transform.GetSiblingIndex());
                m_screens.Insert(m_screens.Count - 1, screen);
            }
            else
            {
                m_screens.Add(screen);
            }
            Log(pushBehind ? "push behind" : "push", screen);
            return screen;
        }

        public Screen PushScreen(string prefabPath, bool pushBehind)
        {
            return PushScreen(Load(prefabPath), pushBehind);
        }

        public Screen ReplaceScreen(Screen prefab, bool pushBehind = false)
        {
            // The old top is destroyed before the new screen exists. Screens below it are
            // untouched, so one hidden by an earlier push stays hidden under the replacement.
            Screen top = GetCurrentScreen();
            if (top != null)
            {
                m_screens.RemoveAt(m_screens.Count - 1);
                Remove(top);
            }
            Screen screen = Create(prefab);
            m_screens.Add(screen);
            Log("replace", screen);
            return screen;
        }

        public Screen ReplaceScreen(string prefabPath, bool pushBehind)
        {
            return ReplaceScreen(Load(prefabPath), pushBehind);
        }

        public void ReplaceAllScreens(string prefabPath)
        {
            for (int i = m_screens.Count - 1; i >= 0; --i)
            {
                Remove(m_screens[i]);
            }
            m_screens.Clear();
            Screen screen = Create(Load(prefabPath));
            m_screens.Add(screen);
            Log("replace all", screen);
        }

        public void PopScreen()
        {
            Screen top = GetCurrentScreen();
            if (top == null)
            {
                return;
            }
            m_screens.RemoveAt(m_screens.Count - 1);
            Remove(top);
            // Reactivates the new top, whether it was hidden by a push or inserted behind.
            Screen below = GetCurrentScreen();
            if (below != null)
            {
                below.gameObject.SetActive(true);
            }
            // The name of top can still be read here because Destroy takes effect at the end of
            // the frame.
            Log("pop", top);
        }

        private static Screen Load(string prefabPath)
        {
            // A missing prefab makes Resources.Load return null and this line throw.
            return Resources.Load<GameObject>(prefabPath).GetComponent<Screen>();
        }

        private Screen Create(Screen prefab)
        {
            // Passing false keeps the prefab's local layout. Renaming drops Unity's "(Clone)"
            // suffix so that logs show prefab names.
            Screen screen = Instantiate(prefab, m_rootCanvas != null ? m_rootCanvas.transform : transform, false);
            screen.name = prefab.name;
            return screen;
        }

        private static void Remove(Screen screen)
        {
            if (screen != null)
            {
                screen.gameObject.SetActive(false);
                Destroy(screen.gameObject);
            }
        }

        private void Log(string change, Screen screen)
        {
            List<string> names = new List<string>();
            foreach (Screen s in m_screens)
            {
                names.Add(s.name);
            }
            Debug.Log("[Screens] " + change + " " + screen.name + " (stack: " + string.Join(" > ", names) + ")");
        }
    }
}

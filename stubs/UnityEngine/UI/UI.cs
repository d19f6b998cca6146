// Stands in for Unity's UI (UnityEngine.UI): components hold their values; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        private static readonly Material s_defaultMaterial = new Material { name = "Default UI Material" };
        private Material m_material;

        public Color color = Color.white;
        public bool raycastTarget = true;

        public Material material
        {
            get => m_material ?? s_defaultMaterial;
            set => m_material = value;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Unity's own click handling; `send <button> Press` clicks it.
        private void Press()
        {
            // Only this component's own interactable flag is checked; Unity also honours any
            // CanvasGroup above it.
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content;
        public Vector2 velocity;
    }
}

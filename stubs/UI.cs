// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and TextMesh Pro (TMPro):
// the widgets' state and events as the scripts use them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position, delta;
    }
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// The Image on the same object, where Unity's Selectable.image is its target graphic cast
        /// to Image.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float current;
        public UnityEvent<float> onValueChanged { get; private set; } = new UnityEvent<float>();
        public float value
        {
            get => current;
            set { var v = Math.Clamp(value, 0f, 1f); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
        public void SetValueWithoutNotify(float input) => current = Math.Clamp(input, 0f, 1f);
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        Vector2 position = new Vector2(0, 1);
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public Vector2 velocity { get; set; }
        public UnityEvent<Vector2> onValueChanged { get; private set; } = new UnityEvent<Vector2>();
        /// <summary>
        /// Kept apart from content: setting it moves nothing and dragging leaves it unchanged,
        /// where Unity's ScrollRect ties it to the content's position.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => position;
            set { if (value.x == position.x && value.y == position.y) return; position = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition
        {
            get => position.x;
            set => normalizedPosition = new Vector2(value, position.y);
        }
        public void OnBeginDrag(PointerEventData eventData) { }
        public void OnEndDrag(PointerEventData eventData) { }
        public void OnDrag(PointerEventData eventData)
        {
            if (!enabled || content == null) return;
            // Content moves by the raw delta with no bounds or elasticity, unlike Unity's
            // ScrollRect.
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
        /// <summary>
        /// A fixed 40 units per line, where TextMesh Pro measures the laid-out text.
        /// </summary>
        public float preferredHeight => text.Length == 0 ? 0 : text.Split('\n').Length * 40f;
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text { get; set; } = "";
    }
}

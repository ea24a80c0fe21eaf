// Stand-in for the Unity engine's UI (Canvas, CanvasRenderer, UnityEvent, Graphic/Text/Image, Button, Slider): state only, nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public float scaleFactor = 1f;
        public bool overrideSorting;
    }

    // What a UI element's alpha and colour are multiplied by when drawn; Graphic.CrossFadeAlpha moves the alpha.
    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        Color color = Color.white;
        public bool cull;
        public float GetAlpha() { return alpha; }
        public void SetAlpha(float value) { alpha = value; }
        public Color GetColor() { return color; }
        public void SetColor(Color value) { color = value; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners are called in the order added. Serializable so a cloned object gets its own copy.
    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public int GetListenerCount() { return calls.Count; }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { if (call != null) calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public int GetListenerCount() { return calls.Count; }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    // Base of the drawn UI parts. CrossFadeAlpha moves canvasRenderer's alpha to the target over the duration,
    // frame by frame (unscaled time when ignoreTimeScale), so it is a MonoBehaviour for the frame loop's Update.
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        float fadeFrom, fadeTo, fadeDuration, fadeElapsed;
        bool fading, fadeUnscaled;

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var cr = GetComponent<CanvasRenderer>();
                return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            if (duration <= 0f || !isActiveAndEnabled) { fading = false; cr.SetAlpha(alpha); return; }
            fadeFrom = cr.GetAlpha(); fadeTo = alpha; fadeDuration = duration; fadeElapsed = 0f;
            fadeUnscaled = ignoreTimeScale; fading = true;
        }

        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            var cr = canvasRenderer;
            Color c = useAlpha ? target : new Color(target.r, target.g, target.b, cr.GetColor().a);
            cr.SetColor(c);
        }

        public virtual void SetNativeSize() { }

        void Update()
        {
            if (!fading) return;
            fadeElapsed += fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = Mathf.Clamp01(fadeElapsed / fadeDuration);
            canvasRenderer.SetAlpha(Mathf.Lerp(fadeFrom, fadeTo, t));
            if (t >= 1f) fading = false;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true;
        public float lineSpacing = 1f;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public bool fillClockwise = true;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        // Makes this the event system's selected object, as a press on it does.
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }

    // A click (OnPointerClick, as the host "taps" it) selects the button and calls onClick, if it is interactable
    // and active; onClick.Invoke() calls the listeners directly.
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            Select();
            onClick.Invoke();
        }
    }

    // value is kept between minValue and maxValue (0..1 by default); a change calls onValueChanged.
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float min = 0f, max = 1f, current = 0f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return min; } set { min = value; Set(current, false); } }
        public float maxValue { get { return max; } set { max = value; Set(current, false); } }
        public float value { get { return current; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, current); }
            set { this.value = Mathf.Lerp(min, max, value); }
        }
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(min, max), Math.Max(min, max));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == current) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }
}

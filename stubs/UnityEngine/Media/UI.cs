// Stand-in for the Unity engine (UnityEngine.UI, Canvas, CanvasGroup): written from the scripts' calls and Unity's public documentation. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        internal override string ScreenText => m_Text;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_Fill; set => m_Fill = Mathf.Clamp01(value); }
        float m_Fill = 1f;
        internal override string ScreenSprite => sprite ? sprite.name : null;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        // Listeners added at run time are not copied by Instantiate (as in Unity).
        [field: System.NonSerialized]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    // Outline draws a Shadow on each side; here both only keep their settings.
    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Vector2 velocity { get; set; }
        // Listeners added at run time are not copied by Instantiate (as in Unity).
        [field: System.NonSerialized]
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        float m_Vertical = 1f, m_Horizontal;

        public void StopMovement() => velocity = Vector2.zero;

        // The content is anchored at the viewport's top: local y 0 shows its top (1), y = content height -
        // viewport height shows its bottom (0). Without a content or a viewport the value is only kept.
        public float verticalNormalizedPosition
        {
            get
            {
                float range = Range();
                if (float.IsNaN(range)) return m_Vertical;
                if (range <= 0f) return content.localPosition.y > 0f ? 0f : 1f;
                return 1f - content.localPosition.y / range;
            }
            set
            {
                m_Vertical = value;
                float range = Range();
                if (float.IsNaN(range)) return;
                var p = content.localPosition;
                p.y = (1f - value) * Mathf.Max(0f, range);
                if (p != content.localPosition) { content.localPosition = p; onValueChanged.Invoke(normalizedPosition); }
            }
        }
        public float horizontalNormalizedPosition { get => m_Horizontal; set => m_Horizontal = value; }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        float Range()
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null) return float.NaN;
            return content.rect.height - view.rect.height;
        }
    }
}

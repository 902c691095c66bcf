// Stand-in for the Unity engine: UI components (plain values, no layout or drawing).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Material material { get; set; }
        [field: SerializeField] public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
        [field: SerializeField] public bool preserveAspect { get; set; }

        /// <summary>
        /// Unity divides the sprite's rect by the pixels per unit and sets anchorMax to anchorMin
        /// first; this stub copies the rect size as is.
        /// </summary>
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        [field: SerializeField] public Texture texture { get; set; }
        [field: SerializeField] public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        protected enum SelectionState { Normal, Disabled }

        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public Graphic targetGraphic { get; set; }
        [field: SerializeField] public SpriteState spriteState { get; set; }

        // The target graphic as an Image; with none set, the Image on this object (as the editor would set it).
        public Image image
        {
            get
            {
                if (targetGraphic == null) targetGraphic = GetComponent<Image>();
                return targetGraphic as Image;
            }
        }

        // No pointer is ever over a control here, so only Normal and Disabled occur.
        protected SelectionState currentSelectionState { get { return interactable ? SelectionState.Normal : SelectionState.Disabled; } }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    /// <summary>
    /// Unlike Unity's Button, nothing here handles a click, so onClick runs only when something
    /// invokes it.
    /// </summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ScrollRect : UIBehaviour
    {
        [field: SerializeField] public RectTransform content { get; set; }
        /// <summary>
        /// Stored as is; Unity derives it from the content and viewport bounds and moves the
        /// content when set.
        /// </summary>
        [field: SerializeField] public float horizontalNormalizedPosition { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        [field: SerializeField] public float matchWidthOrHeight { get; set; }
        [field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [field: SerializeField] public TextAnchor childAlignment { get; set; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        [field: SerializeField] public Vector2 spacing { get; set; }
    }
}

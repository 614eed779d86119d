// Stands in for the Unity engine: the UI components that src/ and the example call.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        private RectTransform viewportValue;

        /// <summary>
        /// The ScrollRect's own RectTransform when none is set.
        /// </summary>
        public RectTransform viewport
        {
            get { return viewportValue ?? (RectTransform)transform; }
            set { viewportValue = value; }
        }

        /// <summary>
        /// 0 when the content's left edge is at the view's left edge, 1 when their right edges
        /// meet, linear between. Setting it moves content.anchoredPosition.x.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return hiddenWidth <= 0 ? 0 : (viewport.rect.x - contentLeft) / hiddenWidth; }
            set { content.anchoredPosition.x += viewport.rect.x - value * hiddenWidth - contentLeft; }
        }

        private float hiddenWidth
        {
            get { return content.rect.width - viewport.rect.width; }
        }

        private float contentLeft
        {
            get { return viewport.InverseTransformPoint(content.position).x + content.rect.x; }
        }
    }

    public class Toggle : MonoBehaviour
    {
        private ToggleGroup groupValue;
        private bool isOnValue;

        public ToggleGroup group
        {
            get { return groupValue; }
            set
            {
                if (groupValue != null)
                    groupValue.toggles.Remove(this);
                groupValue = value;
                if (value != null)
                    value.toggles.Add(this);
            }
        }

        /// <summary>
        /// Setting it on turns off the other toggles of its group.
        /// </summary>
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                isOnValue = value;
                if (value && groupValue != null)
                {
                    foreach (Toggle other in groupValue.toggles)
                    {
                        if (other != this)
                            other.isOnValue = false;
                    }
                }
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }
}

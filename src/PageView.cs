/*
 * Snaps a horizontal ScrollRect on the same object to whole pages, one per view width of content,
 * with an optional toggle for each page. Start counts the pages and fills posList with each page's
 * normalized scroll position. During a drag, OnDrag tracks the nearest page; OnEndDrag picks the
 * final page, and LateUpdate eases the scroll toward it while no drag runs. SetPageIndex syncs the
 * toggle and raises OnPageChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class PageView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// -1 until Start selects page 0, so that first SetPageIndex call is not skipped.
        /// </summary>
        private int currentPageIndex = -1;
        private float targetHorizontal = 0;
        /// <summary>
        /// Normalized distance between adjacent pages, 1/(pages-1).
        /// </summary>
        private float perValue = 0;
        private bool isDrag = false;
        private int beginDragIndex = 0;
        private ScrollRect scrollRect;
        private int maxPageNum = 0;
        private Vector2 cacheSize = Vector2.zero;
        private List<float> posList = new List<float>();
        private List<Toggle> toggleList = new List<Toggle>();

        public Toggle toggleTemplete = null;
        /// <summary>
        /// Content whose width, read once in Start, sets the page count.
        /// </summary>
        public RectTransform cacheTransform = null;
        /// <summary>
        /// Lerp rate toward the target page; each frame's weight is deltaTime times this, about
        /// 0.067 at 60 fps with 4.
        /// </summary>
        public float smooting = 4;
        public Action<int> OnPageChanged;

        void UpdatePosList()
        {
            posList.Clear();
            for (int i = 0; i < maxPageNum; i++)
            {
                posList.Add(i * perValue);
            }
        }

        /// <summary>
        /// index must lie within posList; there is no range check here.
        /// </summary>
        public void SetPageIndex(int index)
        {
            if (index == currentPageIndex)
                return;

            targetHorizontal = posList[index];
            currentPageIndex = index;
            if (toggleList.Count > 0)
            {
                toggleList[currentPageIndex].isOn = true;
            }

            if (OnPageChanged != null)
            {
                OnPageChanged(currentPageIndex);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (maxPageNum <= 1)
                return;
            isDrag = true;
            beginDragIndex = currentPageIndex;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (maxPageNum <= 1)
                return;

            // Rounds the scroll position to the nearest page. Example: with 4 pages perValue is
            // 1/3, and at 0.45, (0.45 + 0.167)/0.333 = 1.85 truncates to page 1.
            int index = (int)((scrollRect.horizontalNormalizedPosition + perValue * 0.5f) / perValue);
            if (index < 0 || index >= posList.Count)
                return;
            SetPageIndex(index);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (maxPageNum <= 1)
                return;

            Vector2 distance = eventData.position - eventData.pressPosition; //方向  
            int index = currentPageIndex == -1 ? 0 : currentPageIndex;
            // A swipe of more than 150 pixels moves exactly one page from the page the drag began
            // on. A shorter one keeps the page picked during the drag.
            if (distance.x > 150)
            {
                index = beginDragIndex - 1;
                if (index < 0) index = 0;
            }
            else if (distance.x < -150)
            {
                index = beginDragIndex + 1;
                if (index >= maxPageNum) index = maxPageNum - 1;
            }

            if (index >= posList.Count)
                return;

            SetPageIndex(index);
            isDrag = false;
        }

        void Start()
        {
            scrollRect = transform.GetComponent<ScrollRect>();
            cacheSize = new Vector2(cacheTransform.rect.width, cacheTransform.rect.height);
            // Content width over this object's width, rounded up: 1000 over 300 gives 4 pages.
            maxPageNum = Mathf.CeilToInt(cacheSize.x / transform.GetComponent<RectTransform>().rect.width);
            toggleList = new List<Toggle>();
            if (maxPageNum > 1 && toggleTemplete != null)
            {
                ToggleGroup group = toggleTemplete.transform.parent.GetComponent<ToggleGroup>();
                for (int i = 0; i < maxPageNum; i++)
                {
                    Toggle toggle = Instantiate(toggleTemplete, toggleTemplete.transform.parent);
                    toggle.group = group;
                    toggle.gameObject.SetActive(true);
                    toggleList.Add(toggle);
                }
            }

            // With one page or none, scrolling is switched off.
            perValue = maxPageNum == 1 ? 1 : 1f / (maxPageNum - 1);
            if (maxPageNum <= 1)
            {
                if (scrollRect != null)
                {
                    scrollRect.horizontal = false;
                    scrollRect.vertical = false;
                }
            }

            if (maxPageNum > 0)
            {
                UpdatePosList();
                SetPageIndex(0);
            }
        }

        void LateUpdate()
        {
            if (!isDrag && posList.Count > 0)
            {
                scrollRect.horizontalNormalizedPosition = Mathf.Lerp(
                    scrollRect.horizontalNormalizedPosition, targetHorizontal, Time.deltaTime * smooting);
            }
        }
    }
}

/*
 * Keeps a pool of cells cloned from a template and lays them out as a grid inside this component's
 * RectTransform, so a list of totalCount items needs only enough cells to cover the visual area
 * plus spares. Reset measures the rows and columns, sizes the content along the scroll axis and
 * calls Build, which fills the pool for the visible window. After that, LateUpdate calls Recycle
 * every frame: BorderHandle finds the visible row and column range, and cells left behind by the
 * motion jump ahead by one pool span. Refresh turns a grid slot into a data index by startCorner
 * and reports it through the callbacks. GoToCell scrolls the content to center an item, either at
 * once or by a tween.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Layout/LoopLayoutGrid")]
    [DisallowMultipleComponent]
    public class LoopLayoutGrid : MonoBehaviour
    {
        /// <summary>
        /// The axis the content grows along: Horizontal fits rows to the content height, adds
        /// columns and sets the width; Vertical fits columns to the width, adds rows and sets the
        /// height.
        /// </summary>
        public enum Axis
        {
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// Where item 0 sits and which way items fill. Reset reads the numeric value: the first
        /// four fill row by row and the last four column by column. Values whose remainder by 4 is
        /// 0 or 1 start at the top, and even values start at the left, so reordering the members
        /// changes the layout.
        /// </summary>
        public enum Corner
        {
            UpperLeft,
            UpperRight,
            LowerLeft,
            LowerRight,
            LeftUpper,
            RightUpper,
            LeftLower,
            RightLower,
        }

        public RectTransform visualArea;
        public RectTransform template;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;
        /// <summary>
        /// Number of data items; Reset must run again after this changes.
        /// </summary>
        public uint totalCount = 0;
        public Axis startAxis = Axis.Horizontal;
        public Corner startCorner = Corner.UpperLeft;

        /// <summary>
        /// Raised whenever a cell gets a valid data index, from Build or Recycle; parked cells do
        /// not get it.
        /// </summary>
        public Action<int, Transform, int> onRefreshCellCall;//params index, item Transform, cache index
        /// <summary>
        /// Raised only on the Build path, before onRefreshCellCall, and also for cells parked at
        /// UN_DEFINE_POS.
        /// </summary>
        public Action<int, Transform, int> onCreateCellCall;//params index, item Transform, cache index
        private List<RectTransform> cells = new List<RectTransform>();
        /// <summary>
        /// Parallel to cells: for each pooled cell, its grid slot as column + row * cols, in layout
        /// space with row 0 at the bottom.
        /// </summary>
        private List<int> viewIndexArr = new List<int>();
        private RectTransform cachTrs;
        /// <summary>
        /// Set by Reset and by a tweened GoToCell and never cleared, so after the first Reset
        /// LateUpdate works every frame.
        /// </summary>
        private bool repaint = false;
        private Vector2 topRight;
        /// <summary>
        /// Bottom-left corner of the content relative to its pivot; BorderHandle counts rows and
        /// columns from here.
        /// </summary>
        private Vector2 bottomLeft;
        /// <summary>
        /// Offset from the visual area's pivot to its center, in its own units; BorderHandle
        /// subtracts it so it works from the view's center.
        /// </summary>
        private Vector3 visualCenterOff;
        private Vector2 visualAreaSize;
        private int rows = 0;
        private int cols = 0;
        /// <summary>
        /// Pool size in rows and columns, which is also the distance a recycled cell jumps.
        /// </summary>
        private int visualRows = 0;
        private int visualCols = 0;
        private Vector2 contentSize;
        private Vector2 contentCenterOff;
        private bool isStartUp = true;
        private bool isStartLeft = true;
        private bool isHorizontalRank = true;
        /// <summary>
        /// Cell pitch, cellSize plus spacing.
        /// </summary>
        private Vector2 size;
        /// <summary>
        /// Local position of the cell in column 0, row 0; every cell sits here plus its column and
        /// row times size.
        /// </summary>
        private Vector2 pivotOffset;
        private Vector2 targetPos;
        private Vector2 startPos;
        /// <summary>
        /// deltaTweenTime counts down from tweenTime, and their ratio is the Lerp weight in
        /// LateUpdate.
        /// </summary>
        private float tweenTime = 0;
        private float deltaTweenTime = 0;
        private int currCol = 0;
        private int currRow = 0;
        /// <summary>
        /// View center at the last Recycle and now; their difference tells Recycle which way the
        /// view moved.
        /// </summary>
        private Vector2 oldValue;
        private Vector2 newValue = Vector2.zero;
        /// <summary>
        /// Visible range from BorderHandle: rows from bottom up to, but not including, top, and
        /// columns from left up to right, clamped to the grid.
        /// </summary>
        private int top;
        private int bottom;
        private int left;
        private int right;
        private RectTransform trs;

        void LateUpdate()
        {
            if (repaint)
            {
                // While a GoToCell tween runs, Reset rebuilds every frame so the cells follow the
                // moving content. Once the tween is over, only the cheaper Recycle runs.
                if (deltaTweenTime > 0)
                {
                    deltaTweenTime -= Time.deltaTime;
                    // The weight falls from 1 to 0, so the content moves from start to target:
                    // with tweenTime 0.5, after 0.1 s the weight is 0.8 and the content is a fifth
                    // of the way there. On the last frame the ratio is at most 0, and Lerp clamps
                    // it to land exactly on targetPos.
                    cachTrs.anchoredPosition = Vector2.Lerp(targetPos, startPos, deltaTweenTime / tweenTime);
                    Reset();
                }
                else
                {
                    Recycle();
                }
            }
        }

        /// <summary>
        /// Hands pool entries, in order, to the slots of the visible window, then destroys any
        /// surplus.
        /// </summary>
        void Build()
        {
            BorderHandle();
            // Widens the window to the full pool span, so the pool keeps visualRows by visualCols
            // cells even when the view shows fewer.
            top = Mathf.Max(top, bottom + visualRows);
            right = Mathf.Max(right, left + visualCols);

            int index = 0;//索引
            int r;//行数
            int c = 0;//列数

            if (isHorizontalRank)
            {
                for (r = bottom; r < top; r++)
                {
                    for (c = left; c < right; c++)
                    {
                        // Slots past the grid's last column or row fold back by one pool span,
                        // placing that spare cell before the visible range. Example: cols 10,
                        // visualCols 4 and left 7 give right 11, and slot 10 becomes 6.
                        Create(index, c >= cols ? c - visualCols : c, r >= rows ? r - visualRows : r); index++;
                    }
                }
            }
            else
            {
                for (c = left; c < right; c++)
                {
                    for (r = bottom; r < top; r++)
                    {
                        Create(index, c >= cols ? c - visualCols : c, r >= rows ? r - visualRows : r); index++;
                    }
                }
            }

            // Surplus entries are removed from the end, with viewIndexArr kept aligned with cells.
            if (cells.Count > index)
            {
                for (int i = cells.Count - 1; i >= index; i--)
                {
                    viewIndexArr.RemoveAt(i);
                    GameObject trsTemp = cells[i].gameObject;
                    cells.RemoveAt(i);
                    Destroy(trsTemp);
                }
            }
        }

        /// <summary>
        /// Checks each cell once against the new range. Only a cell that fell out on the trailing
        /// side of the motion moves, by exactly one pool span, and one whose jump would leave the
        /// grid stays put. Example: rows 20, visualRows 6, scrolling up so bottom becomes 5, and a
        /// cell at row 4 goes to row 10.
        /// </summary>
        void Recycle()
        {
            BorderHandle();

            for (int index = 0; index < viewIndexArr.Count; index++)
            {
                currRow = viewIndexArr[index] / cols;
                currCol = viewIndexArr[index] % cols;

                if (currRow >= top && newValue.y < oldValue.y)
                {
                    currRow -= visualRows;
                    if (currRow < 0)
                        continue;
                }
                else if (currRow < bottom && newValue.y > oldValue.y)
                {
                    currRow += visualRows;
                    if (currRow >= rows)
                        continue;
                }
                else if (currCol >= right && newValue.x < oldValue.x)
                {
                    currCol -= visualCols;
                    if (currCol < 0)
                        continue;
                }
                else if (currCol < left && newValue.x > oldValue.x)
                {
                    currCol += visualCols;
                    if (currCol >= cols)
                        continue;
                }
                else
                {
                    continue;
                }

                viewIndexArr[index] = currCol + currRow * cols;
                Refresh(cells[index], currCol, currRow, index, false);
            }
            // Stored only here, so the next call compares against this call's position.
            oldValue = newValue;
        }

        /// <summary>
        /// Off-view position for cells that have no data item.
        /// </summary>
        static Vector2 UN_DEFINE_POS = Vector2.one * 10000f;
        Vector2 pos = Vector2.zero;
        /// <summary>
        /// Turns the view's edges into cell indices. Example: content 320 high with pivot 0.5 gives
        /// bottomLeft.y -160; with size.y 110, a 250-high view centered at 0 gives top
        /// ceil(285/110) = 3 and bottom floor(35/110) = 0.
        /// </summary>
        void BorderHandle()
        {
            // The visual area's world position taken into this transform's space, minus
            // visualCenterOff, gives the view center relative to the content pivot.
            newValue = transform.InverseTransformPoint(visualArea.position) - visualCenterOff;
            top = Mathf.Min(rows, Mathf.CeilToInt((newValue.y + visualAreaSize.y * 0.5f - bottomLeft.y) / size.y));
            bottom = Mathf.Max(0, Mathf.FloorToInt((newValue.y - visualAreaSize.y * 0.5f - bottomLeft.y) / size.y));
            right = Mathf.Min(cols, Mathf.CeilToInt((newValue.x + visualAreaSize.x * 0.5f - bottomLeft.x) / size.x));
            left = Mathf.Max(0, Mathf.FloorToInt((newValue.x - visualAreaSize.x * 0.5f - bottomLeft.x) / size.x));
        }

        /// <summary>
        /// Reuses pool entry index if it exists, or else clones the template under this transform
        /// and appends it. Either way it records the slot and refreshes with isCreate true.
        /// </summary>
        void Create(int index, int c, int r)
        {
            if (cells.Count > index)
            {
                trs = cells[index];
                viewIndexArr[index] = c + r * cols;
            }
            else
            {
                trs = Instantiate(template, transform);
                trs.gameObject.SetActive(true);
                cells.Add(trs);
                viewIndexArr.Add(c + r * cols);
            }
            Refresh(trs, c, r, index, true);
        }

        int tempC = 0;
        int tempR = 0;
        /// <summary>
        /// Flips the column when the start is on the right and the row when it is at the top, then
        /// reads row-major or column-major. Example: UpperLeft, rows 2, cols 3, slot c 1 r 1 gives
        /// tempC 1, tempR 0 and index 1.
        /// </summary>
        void Refresh(RectTransform trs, int c, int r, int index, bool isCreate)
        {
            int indexValue = 0;
            tempC = isStartLeft ? c : cols - 1 - c;
            tempR = isStartUp ? rows - 1 - r : r;
            if (isHorizontalRank)
                indexValue = tempC + tempR * cols;
            else
                indexValue = tempC * rows + tempR;

            // Slots in a partly filled last row or column have no item, so the cell is parked and
            // gets no refresh call.
            if (indexValue >= totalCount || indexValue < 0) {
                trs.anchoredPosition = UN_DEFINE_POS;
                if (isCreate && onCreateCellCall != null)
                    onCreateCellCall(indexValue, trs.transform, index);
                return;
            }

            pos.x = c * size.x + pivotOffset.x;
            pos.y = r * size.y + pivotOffset.y;
            trs.anchoredPosition = pos;

            if (isCreate && onCreateCellCall != null)
                onCreateCellCall(indexValue, trs.transform, index);

            if (onRefreshCellCall != null)
                onRefreshCellCall(indexValue, trs.transform, index);
        }

        /// <summary>
        /// Inverts Refresh's mapping to find the item's slot, then computes a content position that
        /// brings that slot toward the view center, clamped to limits set by the content and view
        /// sizes. Reads rows, cols and cachTrs, so Reset must have run first.
        /// </summary>
        public void GoToCell(int cellId, float tweenTime = 0)
        {
            if (cellId < 0 || cellId >= totalCount)
                return;


            int c = 0;
            int r = 0;

            if (isHorizontalRank)
            {
                c = isStartLeft ? cellId % cols : cols - 1 - cellId % cols;
                r = isStartUp ? rows - 1 - cellId / cols : cellId / cols;
            }
            else
            {
                r = isStartUp ? rows - 1 - cellId % rows : cellId % rows;
                c = isStartLeft ? cellId / rows : cols - 1 - cellId / rows;

            }
            Vector2 targetPoint = new Vector2(c * size.x + pivotOffset.x, r * size.y + pivotOffset.y);

            float min = 0;
            float max = 0;
            if (startAxis == Axis.Horizontal)
            {
                pos.y = cachTrs.anchoredPosition.y;
                min = (cachTrs.pivot.x - 1) * contentSize.x + visualAreaSize.x * 0.5f;
                max = cachTrs.pivot.x * contentSize.x - visualAreaSize.x * 0.5f;
                pos.x = (cachTrs.pivot.x - 0.5f) * contentSize.x - targetPoint.x;
                if (pos.x > max) pos.x = max;
                else if (pos.x < min) pos.x = min;
                // Correction for stretched anchors: the anchor span times the view width, scaled
                // by the pivot's distance from 0.5, so it is zero for point anchors or a centered
                // pivot.
                pos.x += (0.5f - cachTrs.pivot.x) * (cachTrs.anchorMax.x - cachTrs.anchorMin.x) * visualAreaSize.x;
            }
            else
            {
                pos.x = cachTrs.anchoredPosition.x;
                pos.y = (cachTrs.pivot.y - 0.5f) * contentSize.y - targetPoint.y;

                min = (cachTrs.pivot.y - 1) * contentSize.y + visualAreaSize.y * 0.5f;
                max = cachTrs.pivot.y * contentSize.y - visualAreaSize.y * 0.5f;
                if (pos.y > max) pos.y = max;
                else if (pos.y < min) pos.y = min;
                pos.y += (0.5f - cachTrs.pivot.y) * (cachTrs.anchorMax.y - cachTrs.anchorMin.y) * visualAreaSize.y;
            }
            // A tween only records the start and end and leaves the motion to LateUpdate; without
            // one the content jumps and Reset rebuilds the cells at once.
            if (tweenTime > 0)
            {
                deltaTweenTime = tweenTime;
                this.tweenTime = tweenTime;
                startPos = cachTrs.anchoredPosition;
                targetPos = pos;
                repaint = true;
            }
            else
            {
                this.tweenTime = 0;
                deltaTweenTime = 0;
                cachTrs.anchoredPosition = pos;
                Reset();
            }
        }

        /// <summary>
        /// Recomputes all layout state from the inspector fields and rebuilds the pool. Unity also
        /// calls a method of this name in the editor when the component is added or reset.
        /// </summary>
        [ContextMenu("Reset")]
        public void Reset()
        {
            if (cachTrs == null)
            {
                cachTrs = transform as RectTransform;
            }
            isHorizontalRank = (int)startCorner / 4 == 0;
            isStartUp = (int)startCorner % 4 == 0 || (int)startCorner % 4 == 1;
            isStartLeft = (int)startCorner % 2 == 0;

            visualAreaSize = visualArea.rect.size;
            size = cellSize + this.spacing;
            switch (this.startAxis)
            {
                case Axis.Horizontal:
                    // As many rows as fit the height. Example: height 300, cellSize.y 100 and
                    // spacing.y 10 give floor(200/110) + 1 = 2 rows; totalCount 5 then needs 3
                    // columns and a width of 110*3 - 10 = 320.
                    rows = Mathf.FloorToInt((cachTrs.rect.height - cellSize.y) / size.y) + 1;
                    if (rows <= 0)
                        rows = 1;
                    cols = Mathf.CeilToInt(totalCount * 1f / rows);
                    cachTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x * cols - spacing.x);

                    visualRows = rows;
                    // The pool covers the visible cells plus two spare columns for partly shown
                    // edges, and one more when the view is no wider than a cell, within the grid.
                    visualCols = Mathf.Min(cols, Mathf.CeilToInt((visualAreaSize.x - cellSize.x) / size.x) + 2 + (visualAreaSize.x <= cellSize.x ? 1 : 0));
                    break;
                case Axis.Vertical:
                    cols = Mathf.FloorToInt((cachTrs.rect.width - cellSize.x) / size.x) + 1;
                    if (cols <= 0)
                        cols = 1;
                    rows = Mathf.CeilToInt(totalCount * 1f / cols);
                    cachTrs.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y * rows - spacing.y);

                    visualCols = cols;
                    visualRows = Mathf.Min(rows, Mathf.CeilToInt((visualAreaSize.y - cellSize.y) / size.y) + 2 + (visualAreaSize.y <= cellSize.y ? 1 : 0));
                    break;
                default:
                    break;
            }
            contentSize = cachTrs.rect.size;
            // First the slack between the content rect and the grid's extent along the axis that
            // is not resized; spread by the pivot and shifted by half a cell, it becomes the
            // center of slot 0,0.
            pivotOffset = new Vector2(contentSize.x - (cols * size.x - spacing.x), contentSize.y - (rows * size.y - spacing.y));
            pivotOffset = new Vector2(cellSize.x * 0.5f - contentSize.x * 0.5f + pivotOffset.x * cachTrs.pivot.x, cellSize.y * 0.5f - contentSize.y * 0.5f + pivotOffset.y * cachTrs.pivot.y);
            visualCenterOff = new Vector3((visualArea.pivot.x - 0.5f) * visualAreaSize.x, (visualArea.pivot.y - 0.5f) * visualAreaSize.y, 0);
            contentCenterOff = new Vector3((cachTrs.pivot.x - 0.5f) * contentSize.x, (cachTrs.pivot.y - 0.5f) * contentSize.y, 0);
            topRight = new Vector2((1 - cachTrs.pivot.x) * contentSize.x, (1 - cachTrs.pivot.y) * contentSize.y);
            bottomLeft = new Vector2(-cachTrs.pivot.x * contentSize.x, -cachTrs.pivot.y * contentSize.y);
            Build();
            repaint = true;
        }
    }
}

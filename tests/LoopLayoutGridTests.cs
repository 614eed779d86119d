/*
 * Checks LoopLayoutGrid through its create and refresh callbacks. Each test builds a 350 x 330
 * view with a stretched content through MakeGrid, then reads the cells' anchoredPositions and the
 * content's size and position after Reset, a frame, GoToCell or a tween. Cell positions are
 * measured from the content's centre, as At(0) = (-220, 110) in a 540-wide content shows. With
 * 100-pixel cells and spacing 10, columns and rows are 110 apart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoopLayoutGridTests
{
    private RectTransform view;
    private RectTransform content;
    /// <summary>
    /// Both maps are keyed by data index. A later call for the same index replaces the earlier
    /// cell, so after recycling each key holds the cell that now shows that index.
    /// </summary>
    private readonly Dictionary<int, RectTransform> created = new Dictionary<int, RectTransform>();
    private readonly Dictionary<int, RectTransform> shown = new Dictionary<int, RectTransform>();

    /// <summary>
    /// A view of 350 x 330 holding a content stretched to it, with cells of 100 and spacing 10:
    /// 3 rows and a pool of 5 columns for a horizontal grid.
    /// </summary>
    private LoopLayoutGrid MakeGrid(uint totalCount, LoopLayoutGrid.Axis axis = LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner corner = LoopLayoutGrid.Corner.UpperLeft)
    {
        view = Scene.Make("View", Scene.Make("Canvas", null, 800, 600), 350, 330);
        content = Scene.Make("Content", view, 0, 0);
        content.anchorMin = Vector2.zero;
        content.anchorMax = Vector2.one;
        // The pivot is on the left, so anchoredPosition.x is the offset of the content's left edge
        // from the view's. This is why GoToCell targets are negative.
        content.pivot = new Vector2(0, 0.5f);
        RectTransform template = Scene.Make("Cell", content, 100, 100);
        template.gameObject.SetActive(false);
        LoopLayoutGrid grid = content.gameObject.AddComponent<LoopLayoutGrid>();
        grid.visualArea = view;
        grid.template = template;
        grid.totalCount = totalCount;
        grid.spacing = new Vector2(10, 10);
        grid.startAxis = axis;
        grid.startCorner = corner;
        grid.onCreateCellCall = (index, cell, slot) => created[index] = (RectTransform)cell;
        grid.onRefreshCellCall = (index, cell, slot) => shown[index] = (RectTransform)cell;
        // Reset runs here, so created and shown already hold the first layout when a test starts.
        grid.Reset();
        return grid;
    }

    private Vector2 At(int index)
    {
        return shown[index].anchoredPosition;
    }

    [Fact]
    public void ResetLaysOutTheGridAndParksSlotsPastTotalCount()
    {
        MakeGrid(13);

        // 3 rows fit in 330 (3 x 100 + 2 x 10 = 320). 13 cells then need 5 columns, so the width
        // is 5 x 100 + 4 x 10 = 540.
        Assert.Equal(new Vector2(540, 330), content.rect.size);
        // Minus one for the inactive template. The 15 slots are 5 columns by 3 rows, two more than
        // the 13 cells.
        Assert.Equal(15, content.childCount - 1);
        Assert.Equal(15, created.Count);
        Assert.Equal(Enumerable.Range(0, 13), shown.Keys.OrderBy(index => index));
        // Column 0's centre is at 50 and the content's centre at 270, giving -220. The 320-tall
        // rows are centred in 330, so the top row's centre is 160 - 50 = 110.
        Assert.Equal(new Vector2(-220, 110), At(0));
        // On a horizontal axis the indices run along rows of 5, so 12 is row 2, column 2: x 0, y
        // -110.
        Assert.Equal(new Vector2(0, -110), At(12));
        // Slots past totalCount are created but left far off at (10000, 10000), and the refresh
        // callback never gets their indices.
        Assert.Equal(new Vector2(10000, 10000), created[13].anchoredPosition);
        Assert.Equal(new Vector2(10000, 10000), created[14].anchoredPosition);
    }

    [Theory]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.UpperLeft, "0 1 2 3 4 5")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.UpperRight, "1 0 3 2 5 4")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.LowerLeft, "4 5 2 3 0 1")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.LowerRight, "5 4 3 2 1 0")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.LeftUpper, "0 3 1 4 2 5")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.RightUpper, "3 0 4 1 5 2")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.LeftLower, "2 5 1 4 0 3")]
    [InlineData(LoopLayoutGrid.Axis.Horizontal, LoopLayoutGrid.Corner.RightLower, "5 2 4 1 3 0")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.UpperLeft, "0 1 2 3 4 5")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.UpperRight, "2 1 0 5 4 3")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.LowerLeft, "3 4 5 0 1 2")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.LowerRight, "5 4 3 2 1 0")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.LeftUpper, "0 2 4 1 3 5")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.RightUpper, "4 2 0 5 3 1")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.LeftLower, "1 3 5 0 2 4")]
    [InlineData(LoopLayoutGrid.Axis.Vertical, LoopLayoutGrid.Corner.RightLower, "5 3 1 4 2 0")]
    public void DataIndexFollowsTheCornerAndAxis(LoopLayoutGrid.Axis axis, LoopLayoutGrid.Corner corner, string topRowFirst)
    {
        // Six cells: 3 rows x 2 columns along a horizontal axis, 2 rows x 3 columns along a vertical one.
        MakeGrid(6, axis, corner);

        // Sorts top row first and left to right within a row, so the expected string reads the
        // grid like text. For example, LeftUpper on a horizontal axis fills columns of 3 from the
        // top, so the top row holds 0 and 3.
        IEnumerable<int> order = shown.Keys.OrderBy(index => -At(index).y).ThenBy(index => At(index).x);
        Assert.Equal(topRowFirst, string.Join(" ", order));
    }

    [Fact]
    public void MovingTheContentRecyclesTheCellsThatLeftTheView()
    {
        MakeGrid(30);
        shown.Clear();
        // After this move the view shows content x 220 to 570, so columns 0 and 1 leave it. The
        // test expects their six slots to take columns 5 and 6.
        content.anchoredPosition.x -= 220;
        Engine.RunFrame(0.02f);

        Assert.Equal(new[] { 5, 6, 15, 16, 25, 26 }, shown.Keys.OrderBy(index => index));
        // 30 cells make 10 columns, 1090 wide with the centre at 545. Column 5's centre is 5 x 110
        // + 50 = 600, giving 55.
        Assert.Equal(new Vector2(55, 110), At(5));
        Assert.Equal(new Vector2(165, -110), At(26));
        Assert.Equal(15, content.childCount - 1);

        shown.Clear();
        content.anchoredPosition.x += 220;
        Engine.RunFrame(0.02f);

        // Moving back brings columns 0 and 1 back, and index 0 lands at 50 - 545 = -495.
        Assert.Equal(new[] { 0, 1, 10, 11, 20, 21 }, shown.Keys.OrderBy(index => index));
        Assert.Equal(new Vector2(-495, 110), At(0));
    }

    [Fact]
    public void GoToCellCentresACellClampsAtBothEndsAndIgnoresOtherIds()
    {
        LoopLayoutGrid grid = MakeGrid(30);

        // Index 12 is row 1, column 2, with its centre at 270. Centring it in the 350-wide view
        // needs the left edge at 175 - 270 = -95.
        grid.GoToCell(12);
        Assert.Equal(-95, content.anchoredPosition.x, 3);
        Assert.Equal(view.position.x, shown[12].position.x, 3);

        // Column 0 would need +125 and index 29 would need 175 - 1040 = -865. Both are clamped to
        // the range 0 to -(1090 - 350) = -740.
        grid.GoToCell(0);
        Assert.Equal(0, content.anchoredPosition.x, 3);
        grid.GoToCell(29);
        Assert.Equal(-740, content.anchoredPosition.x, 3);
        // At the clamp, the last cell's right edge meets the view's right edge.
        Assert.Equal(view.position.x + 175, shown[29].position.x + 50, 3);

        // Indices outside 0 to 29 must leave the content where GoToCell(29) put it.
        grid.GoToCell(30);
        grid.GoToCell(-1);
        Assert.Equal(-740, content.anchoredPosition.x, 3);
    }

    [Fact]
    public void GoToCellTweenReachesItsTargetOnceTweenTimeHasPassed()
    {
        LoopLayoutGrid grid = MakeGrid(30);

        // With a tween time the call itself does not move the content; only frames do.
        grid.GoToCell(12, 0.5f);
        Assert.Equal(0, content.anchoredPosition.x, 3);
        Engine.RunFrame(0.25f);
        // After 0.25 of 0.5 seconds the content is at -47.5, half way, so the tween must be
        // linear.
        Assert.Equal(-47.5f, content.anchoredPosition.x, 3);
        Engine.RunFrame(0.3f);
        // 0.55 s is past the tween time, so the target is reached exactly, and the following frame
        // must not move it.
        Assert.Equal(-95, content.anchoredPosition.x, 3);
        Engine.RunFrame(0.3f);
        Assert.Equal(-95, content.anchoredPosition.x, 3);
        Assert.Equal(view.position.x, shown[12].position.x, 3);
    }

    [Fact]
    public void LowerTotalCountShrinksThePoolAndKeepsTheFirstRows()
    {
        LoopLayoutGrid grid = MakeGrid(30);
        created.Clear();
        shown.Clear();
        grid.totalCount = 7;
        grid.Reset();

        // 7 cells in 3 rows need 3 columns. That gives a pool of 9, a width of 3 x 100 + 2 x 10 =
        // 320, and column 0 at 50 - 160 = -110.
        Assert.Equal(9, content.childCount - 1);
        Assert.Equal(new Vector2(320, 330), content.rect.size);
        Assert.Equal(Enumerable.Range(0, 7), shown.Keys.OrderBy(index => index));
        Assert.Equal(new Vector2(-110, 110), At(0));
        // The create callback must run again for slot 8 during this Reset, and slot 8 must be
        // parked like any slot past totalCount.
        Assert.Equal(new Vector2(10000, 10000), created[8].anchoredPosition);
    }
}

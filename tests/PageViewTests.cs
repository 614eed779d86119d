/*
 * Checks PageView through its OnPageChanged callback, its toggles and the ScrollRect's
 * horizontalNormalizedPosition. MakePages builds a 300-wide view and runs one frame so Start makes
 * the indicators; the tests then drive drag events by hand and run frames. The changes list
 * records every page reported, beginning with the 0 from Start. With a 900-wide content the hidden
 * width is 600, and the tests' numbers fit pages at 0, 0.5 and 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PageViewTests
{
    private ScrollRect scroll;
    private PageView pages;
    private RectTransform indicators;
    private readonly List<int> changes = new List<int>();

    /// <summary>
    /// A ScrollRect 300 wide holding the PageView, its content, and an inactive toggle template
    /// under an object that holds a ToggleGroup; one frame runs Start.
    /// </summary>
    private void MakePages(float contentWidth)
    {
        Transform canvas = Scene.Make("Canvas", null, 800, 600);
        RectTransform view = Scene.Make("View", canvas, 300, 200);
        RectTransform content = Scene.Make("Content", view, contentWidth, 200);
        // Anchors and pivot at the left middle, so with anchoredPosition 0 the content's left edge
        // is at the view's left edge.
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0, 0.5f);
        indicators = Scene.Make("Indicators", canvas, 100, 20);
        indicators.gameObject.AddComponent<ToggleGroup>();
        RectTransform template = Scene.Make("Toggle", indicators, 20, 20);
        template.gameObject.SetActive(false);
        scroll = view.gameObject.AddComponent<ScrollRect>();
        scroll.content = content;
        pages = view.gameObject.AddComponent<PageView>();
        pages.cacheTransform = content;
        pages.toggleTemplete = template.gameObject.AddComponent<Toggle>();
        pages.OnPageChanged = page => changes.Add(page);
        Engine.RunFrame(0.1f);
    }

    private Toggle Indicator(int page)
    {
        // Child 0 is the inactive template, so page n's toggle is child n + 1.
        return indicators.GetChild(page + 1).GetComponent<Toggle>();
    }

    /// <summary>
    /// Moves the scroll between OnBeginDrag and OnDrag and leaves the event's positions at zero.
    /// The drag stays open until the caller sends OnEndDrag.
    /// </summary>
    private PointerEventData DragTo(float normalizedPosition)
    {
        PointerEventData data = new PointerEventData();
        pages.OnBeginDrag(data);
        scroll.horizontalNormalizedPosition = normalizedPosition;
        pages.OnDrag(data);
        return data;
    }

    [Fact]
    public void StartMakesOneToggleAPageAndSelectsTheFirst()
    {
        MakePages(700);

        // 700 over a 300 view gives 3 toggles plus the template.
        Assert.Equal(4, indicators.childCount);
        ToggleGroup group = indicators.GetComponent<ToggleGroup>();
        Assert.All(new[] { 0, 1, 2 }, page => Assert.Same(group, Indicator(page).group));
        Assert.True(Indicator(0).isOn);
        Assert.False(Indicator(1).isOn || Indicator(2).isOn);
        Assert.Equal(new[] { 0 }, changes);
        Assert.True(scroll.horizontal && scroll.vertical);
    }

    [Fact]
    public void SinglePageMakesNoTogglesAndLocksTheScroll()
    {
        MakePages(300);

        // Only the template remains, and both scroll axes are switched off.
        Assert.Equal(1, indicators.childCount);
        Assert.False(scroll.horizontal || scroll.vertical);
        Assert.Equal(new[] { 0 }, changes);
    }

    [Fact]
    public void OnDragMovesTheIndicatorToTheNearestPage()
    {
        MakePages(900);

        // 0.3 is 0.2 from page 1 at 0.5 and 0.3 from page 0, so page 1 is selected. Likewise 0.8
        // goes to page 2.
        DragTo(0.3f);
        Assert.True(Indicator(1).isOn);
        Assert.False(Indicator(0).isOn);
        DragTo(0.8f);
        Assert.True(Indicator(2).isOn);
        Assert.Equal(new[] { 0, 1, 2 }, changes);
    }

    [Theory]
    [InlineData(0, 0.3f, -200, 1)]
    [InlineData(2, 0.7f, 200, 1)]
    [InlineData(0, 0f, 200, 0)]
    [InlineData(2, 1f, -200, 2)]
    [InlineData(0, 0.3f, -100, 1)]
    [InlineData(0, 0.3f, 100, 1)]
    public void OnEndDragSwipesOnePageFromThePageTheDragBeganOn(int startPage, float normalizedPosition, float distance, int page)
    {
        MakePages(900);
        pages.SetPageIndex(startPage);

        PointerEventData data = DragTo(normalizedPosition);
        data.pressPosition = new Vector2(400, 300);
        // The swipe is position minus pressPosition. The rows expect -200 to go forward a page and
        // +200 back, with the first and last pages staying put. For 100 pixels, both directions
        // end on page 1, the page nearest 0.3.
        data.position = new Vector2(400 + distance, 300);
        pages.OnEndDrag(data);

        Assert.Equal(page, changes[changes.Count - 1]);
        Assert.True(Indicator(page).isOn);
    }

    [Fact]
    public void LateUpdateEasesTheScrollTowardThePageButNotWhileDragging()
    {
        MakePages(900);

        pages.SetPageIndex(2);
        Engine.RunFrame(0.1f);
        // Each 0.1 s frame closes 40% of the gap to page 2 at 1: first 0.4, then 0.4 + 0.6 x 0.4 =
        // 0.64.
        Assert.Equal(0.4f, scroll.horizontalNormalizedPosition, 3);
        Engine.RunFrame(0.1f);
        Assert.Equal(0.64f, scroll.horizontalNormalizedPosition, 3);

        DragTo(0.3f);
        // No OnEndDrag has been sent, so the frame must leave the position at 0.3.
        Engine.RunFrame(0.1f);
        Assert.Equal(0.3f, scroll.horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void SetPageIndexFiresOnceForANewPage()
    {
        MakePages(900);

        pages.SetPageIndex(2);
        pages.SetPageIndex(2);

        // Setting the same page twice reports it once; the 0 comes from Start.
        Assert.Equal(new[] { 0, 2 }, changes);
        Assert.True(Indicator(2).isOn);
    }
}

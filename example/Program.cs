// Does the host's part: builds in code the objects that a scene would hold, runs frames through
// the engine stand-in's frame loop, feeds drag events and prints what comes back.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Gathers the callback text of one step; Print writes it after the step's label and then
    /// empties it, so each printed line holds only that step's calls.
    /// </summary>
    static readonly StringBuilder calls = new StringBuilder();

    static RectTransform Make(string name, Transform parent)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        // The cast holds because every GameObject here gets a RectTransform as its first
        // component.
        return (RectTransform)gameObject.transform;
    }

    static void Print(string step)
    {
        Console.WriteLine(step + calls);
        calls.Clear();
    }

    static void Main()
    {
        RectTransform canvas = Make("Canvas", null);
        canvas.sizeDelta = new Vector2(800, 600);
        RunGrid(canvas);
        RunPages(canvas);
    }

    static void RunGrid(RectTransform canvas)
    {
        RectTransform view = Make("View", canvas);
        view.sizeDelta = new Vector2(350, 330);
        RectTransform content = Make("Content", view);
        content.anchorMin = Vector2.zero;
        content.anchorMax = Vector2.one;
        // With the anchors spanning the view and the pivot on the left, anchoredPosition.x is how
        // far the content's left edge sits from the view's left edge. Scrolling further right
        // makes it more negative.
        content.pivot = new Vector2(0, 0.5f);
        content.sizeDelta = Vector2.zero;
        RectTransform template = Make("Cell", content);
        template.gameObject.SetActive(false);

        LoopLayoutGrid grid = content.gameObject.AddComponent<LoopLayoutGrid>();
        grid.visualArea = view;
        grid.template = template;
        grid.totalCount = 30;
        grid.cellSize = new Vector2(100, 100);
        grid.spacing = new Vector2(10, 10);
        grid.startAxis = LoopLayoutGrid.Axis.Horizontal;
        grid.startCorner = LoopLayoutGrid.Corner.UpperLeft;
        // Both callbacks get the data index and the cell. The third argument is not used here.
        grid.onCreateCellCall = (index, cell, slot) => calls.Append(" +" + index + "@" + ((RectTransform)cell).anchoredPosition);
        grid.onRefreshCellCall = (index, cell, slot) => calls.Append(" " + index + "@" + ((RectTransform)cell).anchoredPosition);

        Console.WriteLine("LoopLayoutGrid: 30 cells of 100 x 100, spacing 10, in a view of 350 x 330 (+ create, then index@position)");
        grid.Reset();
        // Minus one for the template. 30 cells in 3 rows make 10 columns, so the content is 10 x
        // 100 + 9 x 10 = 1090 wide.
        Print("Reset: content " + content.rect.size + ", pool " + (content.childCount - 1) + ":");
        // 220 is two columns of 100 plus 10 spacing, so columns 0 and 1 leave the view. The move
        // only shows up in the callbacks once the next frame runs.
        content.anchoredPosition.x -= 220;
        Engine.RunFrame(0.02f);
        Print("content moved two columns left, one frame recycles:");
        // Index 25 is row 2, column 5, whose centre lies at 5 x 110 + 50 = 600 in the content.
        // Centring it in the 350-wide view gives 175 - 600 = -425, which lies inside the range 0
        // to -(1090 - 350) = -740.
        grid.GoToCell(25);
        Print("GoToCell(25) puts the content at " + content.anchoredPosition + ":");
        // Column 4's centre is 490, so the target is 175 - 490 = -315. Over 0.5 s in frames of 0.1
        // s, the content moves from -425 in steps of about 22.
        grid.GoToCell(4, 0.5f);
        for (int frame = 1; frame <= 6; frame++)
        {
            // Clearing at the start of each frame drops the earlier frames' refresh text, so the
            // Print after the loop shows only the last frame's calls.
            calls.Clear();
            Engine.RunFrame(0.1f);
            Console.WriteLine("GoToCell(4, 0.5) frame " + frame + ": content at " + content.anchoredPosition);
        }
        Print("after the tween:");
        grid.totalCount = 7;
        // The content goes back to its left end before Reset. The new layout has 3 columns, 320
        // wide, and a pool of 9.
        content.anchoredPosition = Vector2.zero;
        grid.Reset();
        Print("totalCount 7, Reset: content " + content.rect.size + ", pool " + (content.childCount - 1) + ":");
    }

    static ScrollRect MakePages(RectTransform canvas, float contentWidth)
    {
        RectTransform view = Make("Pages", canvas);
        view.sizeDelta = new Vector2(300, 200);
        RectTransform content = Make("Strip", view);
        content.anchorMin = Vector2.zero;
        // The horizontal anchors sit only on the left, so sizeDelta.x is the content's whole
        // width. Vertically it stretches to the view.
        content.anchorMax = new Vector2(0, 1);
        content.pivot = new Vector2(0, 0.5f);
        content.sizeDelta = new Vector2(contentWidth, 0);
        RectTransform indicators = Make("Indicators", canvas);
        indicators.gameObject.AddComponent<ToggleGroup>();
        RectTransform dot = Make("Dot", indicators);
        // The inactive dot is the toggle template; the toggles that are made go beside it under
        // Indicators.
        dot.gameObject.SetActive(false);

        ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
        scroll.content = content;
        PageView pages = view.gameObject.AddComponent<PageView>();
        pages.cacheTransform = content;
        pages.toggleTemplete = dot.gameObject.AddComponent<Toggle>();
        pages.OnPageChanged = page => Console.WriteLine("  OnPageChanged(" + page + ")");

        Console.WriteLine("PageView: content " + contentWidth + " wide in a view 300 wide; a frame runs Start");
        // Start runs on this first frame, and the toggles counted below exist only after it.
        Engine.RunFrame(0.1f);
        string toggles = "";
        // Starts at 1 to skip the template at child 0.
        for (int i = 1; i < indicators.childCount; i++)
            toggles += indicators.GetChild(i).GetComponent<Toggle>().isOn ? " on" : " off";
        Console.WriteLine("  " + (indicators.childCount - 1) + " toggles:" + toggles + "; scroll horizontal " + scroll.horizontal + ", vertical " + scroll.vertical);
        return scroll;
    }

    static void Ease(ScrollRect scroll, string step)
    {
        Console.Write(step + ", then horizontalNormalizedPosition each frame:");
        for (int frame = 0; frame < 8; frame++)
        {
            Engine.RunFrame(0.1f);
            Console.Write(" " + scroll.horizontalNormalizedPosition.ToString("0.###"));
        }
        Console.WriteLine();
    }

    static void Drag(ScrollRect scroll, float distance)
    {
        PageView pages = scroll.GetComponent<PageView>();
        PointerEventData data = new PointerEventData();
        data.pressPosition = new Vector2(400, 300);
        data.position = data.pressPosition;
        pages.OnBeginDrag(data);
        for (int step = 0; step < 4; step++)
        {
            // ScrollRect here does not move the content on a drag. Each of four equal steps
            // therefore moves the content by hand, together with the pointer, before OnDrag.
            scroll.content.anchoredPosition.x += distance / 4;
            data.position.x += distance / 4;
            pages.OnDrag(data);
        }
        // At this point position - pressPosition equals distance.
        pages.OnEndDrag(data);
        Ease(scroll, "drag of " + distance + " pixels");
    }

    static void RunPages(RectTransform canvas)
    {
        ScrollRect scroll = MakePages(canvas, 900);
        // 900 wide content in a 300 view gives three pages. The drags go left twice, then right
        // twice, and each Ease prints where the scroll settles.
        Drag(scroll, -100);
        Drag(scroll, -200);
        Drag(scroll, 200);
        Drag(scroll, 200);
        scroll.GetComponent<PageView>().SetPageIndex(1);
        Ease(scroll, "SetPageIndex(1)");
        // A content exactly as wide as the view gives one page, no toggles, and both scroll flags
        // print false.
        MakePages(canvas, 300);
    }
}

using UnityEngine;
using Xunit;

// The engine stand-in's frame loop and Time.deltaTime are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the objects that a scene would hold, as the example does.
/// </summary>
static class Scene
{
    public static RectTransform Make(string name, Transform parent, float width, float height)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        RectTransform rect = (RectTransform)gameObject.transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }
}

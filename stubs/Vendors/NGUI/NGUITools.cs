// Stand-in for NGUI's NGUITools (NGUI for Unity): making child objects and widgets, and widget colliders.
using UnityEngine;

public static class NGUITools
{
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        // NGUI names the child after the component, without its "UI" prefix.
        string name = typeof(T).Name;
        go.name = name.StartsWith("UI") ? name.Substring(2) : name;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A new widget under go; depth int.MaxValue puts it above every widget already under go.
    /// </summary>
    public static T AddWidget<T>(GameObject go, int depth = int.MaxValue) where T : UIWidget
    {
        if (depth == int.MaxValue) depth = CalculateNextDepth(go);
        T widget = AddChild<T>(go);
        widget.width = 100;
        widget.height = 100;
        widget.depth = depth;
        return widget;
    }

    /// <summary>
    /// Puts an existing widget under parent as AddWidget would place a new one, so that freed widgets
    /// can be used again.
    /// </summary>
    public static T AddWidgetToParent<T>(GameObject parent, T widget, int depth = int.MaxValue) where T : UIWidget
    {
        if (depth == int.MaxValue) depth = CalculateNextDepth(parent);
        Transform t = widget.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        widget.gameObject.layer = parent.layer;
        widget.depth = depth;
        widget.FourceUpdate();
        return widget;
    }

    private static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; ++i) depth = Mathf.Max(depth, widgets[i].depth);
        return depth + 1;
    }

    /// <summary>
    /// Gives go a trigger box collider, sized to its widget when it has one.
    /// </summary>
    public static void AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) box.size = new Vector3(w.width, w.height, 0f);
    }
}

// Stand-in for NGUI's UIPanel, UIRoot, UICamera, UIButton and UISlider (NGUI for Unity). Panels, roots and
// cameras keep lists of the enabled ones; with no renderer there are no draw calls to build or order.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public static List<UIPanel> list = new List<UIPanel>();

    public int depth = 0;
    public float alpha = 1f;

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
        SortPanel();
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }

    /// <summary>
    /// Orders the panel list by depth, lowest first.
    /// </summary>
    public static void SortPanel()
    {
        list.Sort((a, b) => a.depth.CompareTo(b.depth));
    }

    /// <summary>
    /// Rebuilds the panels' draw calls; there is no renderer here, so nothing is built.
    /// </summary>
    public static void UpdateAll() { }

    /// <summary>
    /// Gives the panels their render order: the depth order of the list.
    /// </summary>
    public static void UpdateRenderOrder()
    {
        SortPanel();
    }

    /// <summary>
    /// Drops draw calls no panel uses; there are none without a renderer.
    /// </summary>
    public static void DestroyUnusedDrawCall() { }
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}

public class UICamera : MonoBehaviour
{
    public static List<UICamera> list = new List<UICamera>();

    /// <summary>
    /// The camera of the first enabled UICamera, or null when there is none.
    /// </summary>
    public static Camera mainCamera
    {
        get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; }
    }

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}

public class UIButton : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
}

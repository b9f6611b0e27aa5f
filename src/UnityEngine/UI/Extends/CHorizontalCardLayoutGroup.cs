/*
 * Lays out pooled card slots in a horizontal row under a viewport and sizes the content to fit
 * them. Awake finds the viewport and pools and builds a scratch RectTransform sized like one slot.
 * SetCellClass, SetDragLogic and SetObjectsToFill must run before RefreshCells. RefreshCells then
 * returns every slot to ElementPool, takes one slot per data item and binds its cell and drag
 * logic. CalculateDragWidth measures the row, resizes the content and calls CalculateLayout, which
 * places the slots and reorders their depth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
public class CHorizontalCardLayoutGroup : UIBehaviour
{
    public ScrollRectPool PrefabPool;
    public ScrollRectPool ElementPool;

    public UnityEngine.UI.Extends.CScrollRect scrollRect;
    public RectTransform viewPort;
    public float start_x;

    private Vector2 itemSize;
    protected System.Type ScorllDragLogicClass;
    protected System.Type ScrollCellClass;
    protected System.Collections.ArrayList objectsToFill;

    private float viewPortWidth;
    private float viewPortHalfWidth;
    private List<Element> elements;
    private RectTransform rectTransform;
    private float drag_width_new;
    private RectTransform transformTool;

    public ArrayList ObjectData
    {
        get { return objectsToFill; }
    }

    [HideInInspector]
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));

    public void SetCellClass<T>() where T : ScrollCellBase
    {
        ScrollCellClass = typeof(T);
    }

    public void SetDragLogic<T>() where T : ScrollDragBaseLogic
    {
        ScorllDragLogicClass = typeof(T);
    }

    protected override void Awake()
    {
        rectTransform = transform as RectTransform;
        elements = new List<Element>();
        // Links the prefab leaves unset: the viewport above, and its pools of slots and cards.
        viewPort = viewPort ?? transform.parent as RectTransform;
        ElementPool = ElementPool ?? viewPort.Find("ElementPool").GetComponent<ScrollRectPool>();
        PrefabPool = PrefabPool ?? viewPort.Find("CardPool").GetComponent<ScrollRectPool>();
        viewPortWidth = viewPort.rect.width;
        viewPortHalfWidth = viewPortWidth / 2;
        RectTransform prefabRectTransform = ElementPool.poolObjectPrefab.transform as RectTransform;

        // This scratch RectTransform is pivoted and anchored at the top-left and sized like one
        // slot. CalculateInitDragWidth steps it through the row to measure width without moving
        // the real slots.
        GameObject goTmp = new GameObject("Tool");
        transformTool = goTmp.AddComponent<RectTransform>();

        transformTool.SetParent(transform, false);
        transformTool.pivot = new Vector2(0, 1);
        transformTool.anchorMax = new Vector2(0, 1);
        transformTool.anchorMin = new Vector2(0, 1);
        itemSize = transformTool.sizeDelta = prefabRectTransform.sizeDelta;

        CScrollRectUnility.Init(viewPort, animationCurve, itemSize);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// A null list is refused with a warning and the old list is kept. A non-null list is stored by
    /// reference, so later edits to it show up on the next RefreshCells.
    /// </summary>
    public void SetObjectsToFill(ArrayList values)
    {
        if (values != null)
        {
            objectsToFill = values;
        }
        else
        {
            Debug.LogWarning("LoopScroolRect SetObjectsToFull values is null !");
        }
    }


    /// <summary>
    /// The value -1 selects start_x, so -1 itself can't be requested as a position. Width and
    /// layout are recomputed afterwards because the measured width depends on the content's current
    /// x.
    /// </summary>
    public void ResetPos(int x = -1)
    {
        Vector2 posTmp = rectTransform.anchoredPosition;
        if (x == -1)
        {
            posTmp.x = start_x;
        }
        else
        {
            posTmp.x = x;
        }

        rectTransform.anchoredPosition = posTmp;

        CalculateDragWidth();
    }


    /// <summary>
    /// 刷新Cls
    /// </summary>
    public void RefreshCells()
    {
        if (!Application.isPlaying || !this.isActiveAndEnabled) return;

        // All slots go back to the pool first, then one is taken per item in objectsToFill order.
        // objectsToFill must already be set, since a null list throws in the loop below.
        ClearCells();

        for (int i = 0; i < objectsToFill.Count; i++)
        {
            if (elements.Count > i)
            {
                elements[i].UpdataData(objectsToFill[i]);
            }
            else
            {
                Element element = CreateElement(i.ToString(), objectsToFill[i]);
                element.UpdataData(objectsToFill[i]);
                elements.Add(element);
            }
        }

        CalculateDragWidth();
    }

    /// <summary>
    /// Rebinds one existing slot in place without layout or pooling. Returns false when idx is
    /// outside 0..elements.Count-1.
    /// </summary>
    public bool FreshSingleItem(object obj, int idx)
    {
        if (elements != null && idx >= 0 && idx < elements.Count)
        {
            Transform trans = transform.GetChild(idx);

            if (trans != null)
            {
                elements[idx].UpdataData(obj);

                return true;
            }

        }

        return false;
    }
    /// <summary>
    /// 清理
    /// </summary>
    public void ClearCells()
    {
        // Outside play mode this does nothing and keeps the list. Each slot's Clear runs before
        // the slot returns to ElementPool.
        if (!Application.isPlaying) return;
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].Clear();
            ElementPool.ReturnObjectToPool(elements[i].GetComponent<PoolObject>());
        }
        elements.Clear();
    }


    /// <summary>
    /// 创建裁剪单元
    /// </summary>
    protected Element CreateElement(string name, System.Object data)
    {
        GameObject element_go = ElementPool.NextAvailableObject(true);
        element_go.transform.localScale = Vector3.one;
        element_go.name = name;
        element_go.transform.SetParent(transform, false);

        RectTransform my_rectTransform = element_go.GetComponent<RectTransform>();

        Element element = element_go.GetComponent<Element>();
        element.Init(ScrollCellClass, PrefabPool, viewPort, my_rectTransform);


        // Slots without a drag part skip this block. An existing logic object is re-initialised
        // with the new data; otherwise one is built from the SetDragLogic type, and if no type was
        // set the drag gets no logic.
        if (element.drag != null)
        {
            ScrollDrag drag = element.drag.GetComponent<ScrollDrag>();
            drag.scrollRect = scrollRect;
            ScrollDragBaseLogic dragLogic = drag.Logic as ScrollDragBaseLogic;
            if (dragLogic == null)
            {
                if (ScorllDragLogicClass != null)
                {
                    dragLogic = System.Activator.CreateInstance(ScorllDragLogicClass) as ScrollDragBaseLogic;
                    dragLogic.Init(data, PrefabPool, this, element);
                    drag.Logic = dragLogic;
                }
            }
            else
            {
                dragLogic.Init(data, PrefabPool, this, element);
            }
        }
        return element;
    }


    private void CalculateDragWidth()
    {
        // The content width is the measured extent plus start_x, and layout runs after the resize.
        drag_width_new = CalculateInitDragWidth();
        rectTransform.sizeDelta = new Vector2(drag_width_new + start_x, rectTransform.sizeDelta.y);
        CalculateLayout();
    }

    /// <summary>
    /// 计算可拖动（转动）距离
    /// </summary>
    private float CalculateInitDragWidth()
    {
        // The walk starts at start_x shifted by the content's x, and the shift is added back at
        // the end. With start_x 10 and x -50, it begins at 60, takes one GetPosition step per
        // slot, and returns the end value minus 50.
        float calcWidth = start_x - rectTransform.anchoredPosition.x;

        for (int i = 0; i < elements.Count; i++)
        {
            calcWidth = CScrollRectUnility.GetPosition(transformTool, calcWidth);
        }

        return calcWidth + rectTransform.anchoredPosition.x;
    }

    public float CalculateLayout()
    {
        List<Element> depth = new List<Element>();
        float calcWidth = start_x;
        for (int i = 0; i < elements.Count; i++)
        {
            // Each call starts from where the previous slot ended, so positions follow list order;
            // the final value is returned.
            calcWidth = CScrollRectUnility.SetPostion(elements[i], calcWidth);
            depth.Add(elements[i]);
        }

        // Slots sorted by ascending depth are given ranks 0, 1, 2 and so on. List.Sort is not
        // stable, so slots with equal depth may come out in either order.
        depth.Sort(OnSortForDepth);
        for (int i = 0; i < depth.Count; i++)
        {
            depth[i].UpdateDepth(i);
        }

        return calcWidth;
    }

    private int OnSortForDepth(Element x, Element y)
    {
        if (x.depth > y.depth)
        {
            return 1;
        }
        else if (x.depth < y.depth)
        {
            return -1;
        }

        return 0;
    }
}
}

/*
 * Holds one battle-log line and the scroll cell that shows it. Init looks up the "content" text
 * once. Each SetData call writes the line into that text and resizes the row to fit it.
 */
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine;

public class BattleDemoCellData
{
    public BattleDemoCellData(string c)
    {
        strContent = c;
    }

    public string strContent;
}

/// <summary>
/// Item渲染处理器
/// </summary>
public class BattleDemoCell : ScrollCellBase
{


    // 获取组件
    CText mContent;

    // 构建时候调用一次Init
    public override void Init()
    {
        mContent = GetChild<CText>("content");
    }

    override public void Destroy()
    {
        mContent = null;
        base.Destroy();
    }

    public override void SetData(object value)
    {
        //计算行高
        base.SetData(value);
        float height=0;
        BattleDemoCellData dat = value as BattleDemoCellData;
        if (dat != null)
        {
            mContent.text = dat.strContent;

            // Example: text whose preferred height is 42 gives a row 52 high. Both the
            // RectTransform height and the LayoutElement preferred height get this value, and the
            // width is kept.
            height = mContent.preferredHeight + 10;
            RectTransform rt = GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
            LayoutElement le = GetComponent<LayoutElement>();
            le.preferredHeight = height;
        }
    }
}

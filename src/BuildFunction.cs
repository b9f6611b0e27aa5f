/*
 * Drives one cloned function button in a building's function popup. The constructor stores the
 * clone, its info, its index and a click callback. OnStart finds the Bg button, Icon image and
 * imgTxt label under the clone, hooks the click, and then fills in the icon and the localized
 * name. A click reports the function ID to the callback. OnDestroy unhooks the click, drops its
 * references and destroys the clone.
 */
using UnityEventItem = System.Action<int>;
using UnityEngine;
using Civilization.Lanuch.Serializer;
using UnityEngine.UI.Extends;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.UI;

public class BuildFunction
{
    private int mFuncID;
    private int mIndex;

    /// <summary>
    /// Guards OnShow so nothing is drawn until OnStart has found the child widgets; OnDestroy
    /// clears it again.
    /// </summary>
    private bool binit;

    InnerCityBuildFuncInfo mInfo;
    GameObject mRoot;

    CButton mFuncBtn;
    CImage mFuncIcon;
    CText mImgText;

    BuildFunctionPanel.OnClickItem mOnClickItem;
    public BuildFunction(GameObject go, InnerCityBuildFuncInfo FuncInfo, int index, BuildFunctionPanel.OnClickItem CallBack)
    {
        mRoot = go;
        mInfo = FuncInfo;
        mFuncID = FuncInfo.FuncID;
        mIndex = index;
        mOnClickItem = CallBack;
    }

    public void OnStart()
    {
        // Without a root, no widgets are looked up and binit stays false, so OnShow and clicks
        // never fire.
        if (mRoot == null)
            return;
        mFuncBtn = API.UITools.GetChild<CButton>("Bg", mRoot);
        mFuncBtn.onClick.AddListener(OnClickFunc);
        mFuncIcon = API.UITools.GetChild<CImage>("Icon", mRoot);
        mImgText = API.UITools.GetChild<CText>("imgTxt",mRoot);
        binit = true;

        OnShow();
    }
    void OnShow()
    {
        if (!binit)
            return;
        if (mInfo != null)
        {
            mFuncIcon.ChangeSprite(mInfo.FuncIcon);
            API.UITools.AdjustRectEnclosure(mFuncIcon, 37);
            mImgText.text = Civilization.GameLogic.API.Text.GetUIString(mInfo.FuncName);
        }
    }
    void OnClickFunc()
    {
        if (mOnClickItem != null)
        {
            // Only the function ID is passed on, not mIndex or mInfo.
            mOnClickItem(mFuncID);
        }
    }

    public void OnDestroy()
    {
        if (mFuncBtn != null)
        {
            mFuncBtn.onClick.RemoveListener(OnClickFunc);
            mFuncBtn = null;
        }
        if (mFuncIcon != null)
        {
            mFuncIcon = null;
        }
        if (mImgText != null)
        {
            mImgText = null;
        }
        mInfo = null;
        mOnClickItem = null;
        binit = false;
        GameObject.Destroy(mRoot);
    }
}

/*
 * Shows a picture panel with a close button and a go button. Neither button acts inside the panel:
 * each click only raises a bubble event carrying its constant id, and whatever listens to the
 * panel decides what closing or going means. OnStart finds the children and wires the click
 * handlers, and OnDestroy removes the same handlers, so the two must stay paired.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

public class DailyTaskLinkInPanel : IPanel
{
    /// <summary>
    /// Listeners of this panel match on these ids, so changing a value breaks any listener that
    /// compares against it.
    /// </summary>
    public const int OnPanelCloseEvent = 10001;
    public const int OnGoBtnClickEvent = 10002;

    private Button mCloseBtn;
    private Button mBtnGo;
    private CRawImage mDesPic;

    public DailyTaskLinkInPanel() : base("DailyTaskLinkInPanel", true){}

    public override void OnStart()
    {
        base.OnStart();
        mCloseBtn = this.GetChild<Button>("Area/Close");
        if (mCloseBtn != null)
        {
            mCloseBtn.onClick.AddListener(OnCloseBtnClick);
        }
        mBtnGo = this.GetChild<Button>("Area/BtnGo");
        if (mBtnGo != null)
        {
            mBtnGo.onClick.AddListener(OnBtnGoClick);
        }
        // The picture is set once here rather than in OnShow, so it stays the same each time the
        // panel is shown.
        mDesPic = this.GetChild<CRawImage>("Area/PicBg/DesPic");
        if (mDesPic != null)
        {
            Civilization.GameLogic.API.UITools.SetRawImage(mDesPic, ResourceDefine.ChinaActivityTexPath, "ImageDailyTask");
        }
    }

    public override void OnShow(VarStore varStore = null)
    {
        base.OnShow(varStore);
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Only the two buttons carry listeners, so mDesPic needs no unwiring.
        if (mCloseBtn != null)
        {
            mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
            mCloseBtn = null;
        }
        if (mBtnGo != null)
        {
            mBtnGo.onClick.RemoveListener(OnBtnGoClick);
            mBtnGo = null;
        }
    }

    private void OnCloseBtnClick()
    {
        var bEvent = new BubbleEvent(OnPanelCloseEvent);
        DispatchEvent(bEvent);
    }

    private void OnBtnGoClick()
    {
        var bEvent = new BubbleEvent(OnGoBtnClickEvent);
        DispatchEvent(bEvent);
    }
}

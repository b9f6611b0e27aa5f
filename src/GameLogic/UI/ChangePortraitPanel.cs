/*
 * Shows a portrait picker with two scrolling lists. The top list holds recorded heads followed by
 * common head icons, and the bottom list holds hero portraits, grayed out when the hero is not
 * owned. Each cell bubbles a Select event carrying its PortraitGeneral. The panel handler then
 * updates the large preview, the Change button's enabled state and the Selected flags in both
 * lists. Pressing Change dispatches SureChangeSetPhoto with the chosen entry. OnStart must wire
 * the child controls before UpdateUI can build the lists, and the role-property bindings keep the
 * preview in line with the role's current icon.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.View;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ChangePortraitPanel : IPanel
    {
        private CImage mHeadFrame;
        private CImage mHeadIcon;
        private CText mtxtCondition;
        private CButton mBtnHeadFrame;
        private CButton mBtnHeadFrame2;
        private Button mBtnChange;
        private LoopVerticalScrollRect mTopScrollRect;
        private LoopVerticalScrollRect mBottomScrollRect;
        private Button mClose;// 关闭按钮
        protected Button mMaskBtn;//全屏关闭按钮

        private GeneralInfoService generalInfoService;
        /// <summary>
        /// Backing data for the top list: recorded heads first, then sorted common icons.
        /// SetSelected edits these same objects in place, and the cells read them on refresh.
        /// </summary>
        private List<PortraitGeneral> m_topHeadIcons;
        private List<PortraitGeneral> m_bottomHeadIcons;

        /// <summary>
        /// Bubbled to the panel's owner with the chosen PortraitGeneral. It differs from the cells'
        /// Select id of 1001, which is handled inside this panel.
        /// </summary>
        public const int SureChangeSetPhoto = 1002; //更换头像

        /// <summary>
        /// Last clicked entry from either list. It stays null until a cell is clicked, so Change
        /// does nothing before then.
        /// </summary>
        private PortraitGeneral portraitGeneral;

        public ChangePortraitPanel() : base("ChangePortraitPanel", true)
        {

        }

        public override void OnStart()
        {

            // The same "Right/imgHeadKuang" node also serves as mHeadFrame below. Clicking the
            // preview frame opens the frame panel, just like BtnHeadFrame does.
            mBtnHeadFrame2 = GetChild<CButton>("Right/imgHeadKuang");
            mBtnHeadFrame2.onClick.AddListener(OnClickHeadFrameHandler);
            mBtnHeadFrame = GetChild<CButton>("BtnHeadFrame");
            mBtnHeadFrame.onClick.AddListener(OnClickHeadFrameHandler);
            mHeadFrame = GetChild<CImage>("Right/imgHeadKuang");
            mHeadIcon = GetChild<CImage>("Right/imgHeadBg/HeadIcon");
            mtxtCondition = GetChild<CText>("Right/txtCondition");
            mBtnChange = GetChild<Button>("Right/BtnChange");
            mBtnChange.onClick.AddListener(OnClickBtnChangeHandler);

            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mMaskBtn = GetChild<Button>("Mask");
            // The full-screen mask and the Close button share one handler, so tapping outside
            // closes the panel.
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);

            mTopScrollRect = GetChild<LoopVerticalScrollRect>("Left/Common/TopScrollRect");
            // Top and bottom cells both use 1001 as Select. They stay apart only because each
            // listener sits on its own scroll rect.
            mTopScrollRect.AddEventListener(PortraitTopCell.Select, OnTopSelectHandler);

            mBottomScrollRect = GetChild<LoopVerticalScrollRect>("Left/Hero/BottomScrollRect");
            mBottomScrollRect.AddEventListener(PortraitBottomCell.Select, OnBottomSelectHandler);

            // Any change to the head records rebuilds both lists through UpdateUI.
            API.Event.Add(EventDefine.Reserved_Message_Define_3, OnHeadRecordChange);
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The incoming varStore is ignored; the panel takes all its state from services.
            base.OnShow(null);
            UpdateUI();
            // Bound after UpdateUI so the lists exist before OnRolePhotoChange calls SetSelected,
            // which iterates both of them.
            API.Role.BindProp("PhotoID", OnRolePhotoChange, true);
            API.Role.BindProp("HeadFrameID", OnRolePhotoChange, true);
        }

        public void UpdateUI()
        {

            // Returns early until OnStart has fetched the child controls.
            if (mtxtCondition == null || mTopScrollRect == null || mBottomScrollRect == null)
            {
                return;
            }

            mtxtCondition.text = API.Text.GetUIString("UI_ChangePortrait_09");

            // Fetched first because GetHeads and GetHeros return empty lists when this service is
            // null.
            generalInfoService = API.DataService.Get<GeneralInfoService>();
            m_topHeadIcons = GetHeads(API.UITools.GetHeadIcons());

            List<PortraitGeneral> recordHeads = GetRecordHeads();
            if (recordHeads != null)
            {
                // Records go in front and are not passed through OnSortGeneral, so they always
                // show above the common icons in their stored order.
                m_topHeadIcons.InsertRange(0, recordHeads);
            }

            mTopScrollRect.SetCellClass<PortraitTopCell>();
            // ArrayList copies the references, so flags later set on m_topHeadIcons reach the
            // cells after RefreshCells.
            mTopScrollRect.SetObjectsToFill(new ArrayList(m_topHeadIcons));

            m_bottomHeadIcons = GetHeros(API.UITools.GetHeroIcons());
            mBottomScrollRect.SetCellClass<PortraitBottomCell>();
            mBottomScrollRect.SetObjectsToFill(new ArrayList(m_bottomHeadIcons));
        }

        /// <summary>
        /// Rebuilding creates new PortraitGeneral objects, so every Selected flag starts out false
        /// again.
        /// </summary>
        void OnHeadRecordChange(ObjectEvent oEvent)
        {
            UpdateUI();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            generalInfoService = null;
            // Unbinds the same callbacks bound in OnShow and removes each button listener added in
            // OnStart.
            API.Role.UnBindProp("PhotoID", OnRolePhotoChange);
            API.Role.UnBindProp("HeadFrameID", OnRolePhotoChange);
            if (mBtnChange != null)
            {
                mBtnChange.onClick.RemoveListener(OnClickBtnChangeHandler);
                mBtnChange = null;
            }
            if (mBtnHeadFrame != null)
            {
                mBtnHeadFrame.onClick.RemoveListener(OnClickHeadFrameHandler);
                mBtnHeadFrame = null;
            }
            if (mBtnHeadFrame2 != null)
            {
                mBtnHeadFrame2.onClick.RemoveListener(OnClickHeadFrameHandler);
                mBtnHeadFrame2 = null;
            }
            if(mClose!=null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
                mMaskBtn = null;
            }
            API.Event.Remove(EventDefine.Reserved_Message_Define_3, OnHeadRecordChange);
            base.OnDestroy();
        }
       
        /// <summary>
        /// Shows the role's current icon. The button ends up disabled because headId equals
        /// RoleIconID, whatever isHave says.
        /// </summary>
        void OnRolePhotoChange()
        {
            SetMainHeadIcon(API.Role.RoleIconID,false);
        }

        /// <summary>
        /// Change is enabled only when the head differs from the current icon and is owned. For
        /// example, with current icon 3: picking owned 7 enables it, picking unowned 7 disables it,
        /// and picking 3 disables it.
        /// </summary>
        void SetMainHeadIcon(int headId,bool isHave)
        {
            if (headId == API.Role.RoleIconID)
            {
                mBtnChange.interactable = false;
            }
            else
            {
                if (!isHave)
                {
                    mBtnChange.interactable = false;
                }
                else
                {
                    mBtnChange.interactable = true;
                }
            }
            API.UITools.SetPortrait(mHeadIcon, headId);
            // The frame always comes from the role's current HeadFrame, not from the selected
            // head.
            API.UITools.SetHeadFrame(mHeadFrame, API.Role.HeadFrame, 170f);
            SetSelected(headId);
        }

        /// <summary>
        /// Flags every entry whose headId matches, in both lists. A head id found in both lists, or
        /// a record repeating a common icon, is flagged in each. The refreshed cells then disable
        /// that entry's frame button.
        /// </summary>
        void SetSelected(int headId)
        {
            for (int i = 0;i < m_topHeadIcons.Count;i++)
            {
                m_topHeadIcons[i].Selected = headId == m_topHeadIcons[i].headId;
            }
            mTopScrollRect.RefreshCells();

            for (int i = 0; i < m_bottomHeadIcons.Count; i++)
            {
                m_bottomHeadIcons[i].Selected = headId == m_bottomHeadIcons[i].headId;
            }
            mBottomScrollRect.RefreshCells();
        }

        /// <summary>
        /// Returns null when HeadDataSvr is not running or has no record list. Otherwise it builds
        /// one owned entry per record, with Color 5 set by the record constructor.
        /// </summary>
        List<PortraitGeneral> GetRecordHeads()
        {
            if (API.DataService.StateRunning<HeadDataSvr>())
            {
                List<HeadRecordData> records = API.DataService.Get<HeadDataSvr>().HeadRecordData;
                if (records != null)
                {
                    List<PortraitGeneral> portraitGenerals = new List<PortraitGeneral>();
                    for (int i = 0; i < records.Count; i++)
                    {
                        portraitGenerals.Add(new PortraitGeneral(records[i].headID, records[i].headIcon, true));
                    }

                    return portraitGenerals;
                }
            }
            return null;
        }

        /// <summary>
        /// Every common icon counts as owned and carries no hero info, so the sort orders them by
        /// Color, highest first. With no service it returns an empty list, and the top list then
        /// shows only records.
        /// </summary>
        List<PortraitGeneral> GetHeads(List<RoleHeadInfo> heroIcons)
        {
            if (generalInfoService != null)
            {
                List<PortraitGeneral> mainHeadIcons = new List<PortraitGeneral>();
                string temp = string.Empty;
                for (int i = 0; i < heroIcons.Count; i++)
                {
                    temp = heroIcons[i].IconName;
                    mainHeadIcons.Add(new PortraitGeneral(heroIcons[i], null, true));
                }
                mainHeadIcons.Sort(OnSortGeneral);
                return mainHeadIcons;
            }
            return new List<PortraitGeneral>();
        }
        /// <summary>
        /// IconName serves both as the hero id for the HeroInfo lookup and as the key for the
        /// ownership check.
        /// </summary>
        List<PortraitGeneral> GetHeros(List<RoleHeadInfo> heroIcons)
        {
            if (generalInfoService != null)
            {
                List<PortraitGeneral> mainHeadIcons = new List<PortraitGeneral>();
                HeroSerializer herosSer = API.Serial.GetSerializer<HeroSerializer>();
                string temp = string.Empty;
                for (int i = 0; i < heroIcons.Count; i++)
                {
                    temp = heroIcons[i].IconName;
                    HeroInfo hero = herosSer.GetHeroInfoByHeroId(temp);
                    bool have = generalInfoService.IsHadByID(heroIcons[i].IconName);
                    mainHeadIcons.Add(new PortraitGeneral(heroIcons[i], hero, have));
                }
                mainHeadIcons.Sort(OnSortGeneral);
                return mainHeadIcons;
            }
            return new List<PortraitGeneral>();
        }

        /// <summary>
        /// Owned entries sort before unowned ones, and within each group higher Color comes first.
        /// For example, owned 3, owned 5 and unowned 6 sort as 5, 3, 6. List.Sort is not stable, so
        /// the order among equal entries is not kept.
        /// </summary>
        int OnSortGeneral(PortraitGeneral x, PortraitGeneral y)
        {
            if (generalInfoService != null)
            {
                if (x.isHave && y.isHave)
                {
                    return y.Color.CompareTo(x.Color);
                }
                if (x.isHave)
                {
                    return -1;
                }
                if (y.isHave)
                {
                    return 1;
                }
                return y.Color.CompareTo(x.Color);
            }
            else
            {
                return y.Color.CompareTo(x.Color);
            }
        }

        /// <summary>
        /// Top entries are always treated as owned, so only the current-icon check can disable
        /// Change.
        /// </summary>
        void OnTopSelectHandler(BubbleEventBase bEvent)
        {
            BubbleEvent beListItemEvent = bEvent as BubbleEvent;
            if (beListItemEvent != null)
            {
                VarStore eData = beListItemEvent.data;
                PortraitGeneral data = eData.GetObject() as PortraitGeneral;
                if (data != null)
                {
                    portraitGeneral = data;
                    SetMainHeadIcon(data.headId, true);
                    mtxtCondition.text = API.Text.GetUIString("UI_ChangePortrait_09");
                }
            }
        }

        /// <summary>
        /// For an unowned hero, the condition text shows the hero's name through
        /// UI_ChangePortrait_06 instead of the default text.
        /// </summary>
        void OnBottomSelectHandler(BubbleEventBase bEvent)
        {
            BubbleEvent beListItemEvent = bEvent as BubbleEvent;
            if (beListItemEvent != null)
            {
                VarStore eData = beListItemEvent.data;
                PortraitGeneral data = eData.GetObject() as PortraitGeneral;

                if (data != null)
                {
                    portraitGeneral = data;
                    SetMainHeadIcon(data.headId, data.isHave);
                    if (data.isHave)
                    {
                        mtxtCondition.text = API.Text.GetUIString("UI_ChangePortrait_09");
                    }
                    else
                    {
                        mtxtCondition.text = API.Text.GetUIString("UI_ChangePortrait_06", API.Text.GetNameString(data.general.ID));
                    }
                }
            }
        }

        /// <summary>
        /// Ownership is enforced here only through the button's interactable state set by
        /// SetMainHeadIcon. This handler checks just that a selection exists and differs from the
        /// current icon.
        /// </summary>
        void OnClickBtnChangeHandler()
        {
            if (portraitGeneral != null)
            {
                if (API.Role.RoleIconID!= portraitGeneral.headId)
                {
                    VarStore e = VarStore.CreateVarStore();
                    e.AddObject(portraitGeneral);
                    DispatchEvent(new BubbleEvent(SureChangeSetPhoto, e));
                }
            }
        }

        void OnClickHeadFrameHandler()
        {
          // Opens the separate head-frame panel; this panel stays as it is.
          API.UIService.Open<ChangeFramePanelService>(null);
        }
        void OnClickCloseHandler()
        {
            // Asks the owning UI service to close this panel through a UIEvent rather than closing
            // itself.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

    }

    /// <summary>
    /// Row data shared by both portrait cell types. The panel writes Selected, and the cells read
    /// it in SetData to disable the selected entry's button.
    /// </summary>
    public class PortraitGeneral
    {
        public HeroInfo general;
        public bool isHave;
        public bool Selected;

        public PortraitGeneral(RoleHeadInfo headInfo, HeroInfo general, bool have)
        {
            this.headId = headInfo.HeadID;
            this.HeadIcon = headInfo.IconName;
            this.HeadType = headInfo.HeadType;
            this.Color = headInfo.Color;
            this.general = general;
            isHave = have;
        }
        /// <summary>
        /// Used for recorded heads: Color is fixed at 5, while HeadType and general keep their
        /// defaults of 0 and null.
        /// </summary>
        public PortraitGeneral(int headID, string headIcon, bool have)
        {
            this.headId = headID;
            this.HeadIcon = headIcon;
            this.Color = 5;
            isHave = have;
        }

        public int headId
        {
            get;
            private set;
        }
        public string HeadIcon
        {
            get;
            private set;
        }
        public int HeadType
        {
            get;
            private set;
        }
        public int Color
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Pairs a head id with a frame description, so a HeadFrameCell can draw the portrait inside
    /// that frame.
    /// </summary>
    public class HeadFrameCellData
    {
        public int headID;        // 头像id
        public DHeadFrameInfo headFrameInfo;  // 头像框信息
        public HeadFrameCellData(int h, DHeadFrameInfo i)
        {
            headID = h;
            headFrameInfo = i;
        }
    }

    /// <summary>
    /// Draws a portrait inside one head frame. On click it bubbles Select with its own data, for
    /// whichever scroll rect hosts it.
    /// </summary>
    public class HeadFrameCell : ScrollCellBase
    {
        public const int Select = 1001;
        CImage photo;
        CImage headFrame;
        CText nameText;
        Button itembtn;

        public override void Init()
        {
            photo = GetChild<CImage>("imgHeadBg/HeadIcon");
            headFrame = GetChild<CImage>("imgHeadKuang");

            itembtn = GetChild<Button>("HeadBg");
            itembtn.onClick.AddListener(OnClickPhotoHandler);
            nameText = GetChild<CText>("Name/Text");
        }

        void OnClickPhotoHandler()
        {
            VarStore eData = VarStore.CreateVarStore();
            // m_data holds the object last passed to SetData, so the listener receives the
            // original row object.
            eData.AddObject(m_data);
            BubbleEvent beListItemEvent = new BubbleEvent(Select, eData);
            DispatchEvent(beListItemEvent);
        }

        public override void Destroy()
        {
            if (itembtn != null)
            {
                itembtn.onClick.RemoveListener(OnClickPhotoHandler);
            }
            base.Destroy();
        }

        public override void ClearData()
        {
            base.ClearData();

        }

        public override void SetData(object value)
        {
            base.SetData(value);
            HeadFrameCellData headFrameData = value as HeadFrameCellData;

            // Cells without frame info keep whatever they showed before.
            if (headFrameData != null && headFrameData.headFrameInfo != null)
            {
                API.UITools.SetPortrait(photo, headFrameData.headID);
                API.UITools.SetHeadFrame(headFrame, headFrameData.headFrameInfo.Img, 170f);
                nameText.text = API.Text.GetNameString(headFrameData.headFrameInfo.Name);
            }
        }

        public override object GetData()
        {
            return base.GetData();
        }
    }

    /// <summary>
    /// Hero portrait cell for the bottom list. Its texture comes from the hero's path, and it is
    /// grayed when the hero is not owned.
    /// </summary>
    public class PortraitBottomCell : ScrollCellBase
    {
        public const int Select = 1001;
        CPhotoImage photo;
        Button frame;

        public override void Init()
        {
            photo = GetChild<CPhotoImage>("BG/Head");
            frame = GetChild<Button>("Frame");
            frame.onClick.AddListener(OnClickPhotoHandler);
        }

        void OnClickPhotoHandler()
        {
            VarStore eData = VarStore.CreateVarStore();
            eData.AddObject(m_data);
            BubbleEvent beListItemEvent = new BubbleEvent(Select, eData);
            DispatchEvent(beListItemEvent);
        }

        public override void Destroy()
        {
            if (frame != null)
            {
                frame.onClick.RemoveListener(OnClickPhotoHandler);
            }
            base.Destroy();
        }

        public override void ClearData()
        {
            base.ClearData();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            PortraitGeneral portraitGeneral = value as PortraitGeneral;

            if (photo != null && portraitGeneral != null)
            {
                // Reads general.ID, so this cell expects entries built by GetHeros, where general
                // comes from the hero lookup.
                photo.SetTexture(API.UITools.GetHeroPath(portraitGeneral.general.ID), null);
                photo.SetGray(!portraitGeneral.isHave);
            }

            if (frame != null && portraitGeneral != null)
            {
                // The selected entry's button is disabled, so clicking it again bubbles nothing.
                frame.interactable = !portraitGeneral.Selected;
            }
        }

        public override object GetData()
        {
            return base.GetData();
        }
    }
    /// <summary>
    /// Common-icon cell for the top list. It swaps the sprite by HeadIcon name and leaves the old
    /// sprite when the name is empty.
    /// </summary>
    public class PortraitTopCell : ScrollCellBase
    {
        public const int Select = 1001;
        CImage photo;
        Button frame;

        public override void Init()
        {
            photo = GetChild<CImage>("BG/Head");
            frame = GetChild<Button>("Frame");
            frame.onClick.AddListener(OnClickPhotoHandler);
        }

        void OnClickPhotoHandler()
        {
            VarStore eData = VarStore.CreateVarStore();
            eData.AddObject(m_data);
            BubbleEvent beListItemEvent = new BubbleEvent(Select, eData);
            DispatchEvent(beListItemEvent);
        }

        public override void Destroy()
        {
            if (frame != null)
            {
                frame.onClick.RemoveListener(OnClickPhotoHandler);
            }
            base.Destroy();
        }

        public override void ClearData()
        {
            base.ClearData();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            PortraitGeneral portraitGeneral = value as PortraitGeneral;

            if (portraitGeneral != null && !string.IsNullOrEmpty(portraitGeneral.HeadIcon))
            {
                photo.ChangeSprite(portraitGeneral.HeadIcon);
            }

            if (frame != null && portraitGeneral != null)
            {
                frame.interactable = !portraitGeneral.Selected;
            }
        }

        public override object GetData()
        {
            return base.GetData();
        }
    }
}

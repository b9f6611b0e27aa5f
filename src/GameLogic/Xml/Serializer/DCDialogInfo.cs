/*
 * Holds one dialog node read from an XML row: background and panel colours, content lines, NPC
 * name, image and placement, option lists, a panel to open or hide, and a dictionary of special
 * option values. Most editable properties have setters that do nothing unless CanChangeData is
 * true, so a node stays as loaded until a caller sets that flag. Clone goes through the copy
 * constructor, which gives the new node its own Content list but shares the other lists and the
 * dictionary with the source. HasNextDialog and HasMoreOptions read Options and PanelBtnID to tell
 * callers whether the dialog continues or branches.
 */
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCDialogInfo : DInfoBase
    {
        //同一DialogID 中可以通过请求获得的字段，正常情况下默认不能修改
        public bool CanChangeData;

        private int mID;
        /// <summary>
        /// This setter and the other guarded setters return without effect while CanChangeData is
        /// false, so an assignment on a locked node is dropped without any error; set the flag
        /// before changing fields.
        /// </summary>
        public int ID
        {
            get
            {
                return mID;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mID = value;
            }
        }

        private string mBG;
        public string BG
        {
            get
            {
                return mBG;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mBG = value;
            }
        }

        public Color mBGColor;
        public Color BGColor
        {
            get { return mBGColor; }
            set {
                if (!CanChangeData)
                    return;
                mBGColor = value; }
        }

        public Color mSubPanelBGColor;
        public Color SubPanelBGColor
        {
            get { return mSubPanelBGColor; }
            set {
                if (!CanChangeData)
                    return;
                mSubPanelBGColor = value; }
        }

        private List<string> mContent;
        /// <summary>
        /// The getter creates an empty list when none is stored, so Content never returns null, and
        /// the copy constructor relies on this to get a list of its own.
        /// </summary>
        public List<string> Content
        {
            get
            {
                if(mContent == null)
                {
                    mContent = new List<string>();
                }
                return mContent;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mContent = value;
            }
        }

        private List<SI_ItemInfo> mOptions;
        /// <summary>
        /// Unlike Content, Options is not created on demand and can be null, which is why
        /// HasNextDialog and HasMoreOptions both test it for null first.
        /// </summary>
        public List<SI_ItemInfo> Options
        {
            get
            {
                return mOptions;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mOptions = value;
            }
        }

        /// <summary>
        /// True when Options has at least one entry, or when OpenPanel is non-empty and PanelBtnID
        /// has at least one entry. Example: no options, OpenPanel set and one panel button gives
        /// true, but the same single button with an empty OpenPanel gives false.
        /// </summary>
        public bool HasNextDialog
        {
            get
            {
                if((Options != null && Options.Count >= 1) || (!string.IsNullOrEmpty(OpenPanel) && PanelBtnID != null && PanelBtnID.Count >= 1))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Each list is tested on its own and OpenPanel is ignored. Example: one option plus one
        /// panel button gives false, while two options give true.
        /// </summary>
        public bool HasMoreOptions
        {
            get
            {
                if ((Options != null && Options.Count > 1) || (PanelBtnID != null && PanelBtnID.Count > 1))
                {
                    return true;
                }
                return false;
            }
        }
        private string mOpenPanel;
        public string OpenPanel
        {
            get
            {
                return mOpenPanel;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mOpenPanel = value;
            }
        }

        /// <summary>
        /// Filled from the HidePanel attribute split on commas, whereas Content, Options and
        /// PanelBtnID are split on semicolons.
        /// </summary>
        private List<string> mHidePanel;

        public List<string> HidePanelList
        {
            get
            {
                return mHidePanel;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mHidePanel = value;
            }
        }

        private List<SI_ItemInfo> mPanelBtnID;
        public List<SI_ItemInfo> PanelBtnID
        {
            get
            {
                return mPanelBtnID;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mPanelBtnID = value;
            }
        }
        /// <summary>
        /// This property and the auto-properties below it have private setters with no
        /// CanChangeData check, and only the two constructors assign them.
        /// </summary>
        public List<SS_ItemInfo> OverrideParams { get; private set; }

        private string mNPCName;
        public string NPCName
        {
            set
            {
                if (!CanChangeData)
                    return;
                mNPCName = value; 
            }
            get
            {
                return mNPCName;
            }
        }

        private string mNPCImg;
        public string NPCImg
        {
            set
            {
                if (!CanChangeData)
                    return;
                mNPCImg = value; 
            }
            get
            {
                return mNPCImg;
            }
        }

        private int mSelfDialog;
        public int SelfDialog
        {
            get
            {
                return mSelfDialog;
            }
            set
            {
                if (!CanChangeData)
                    return;
                mSelfDialog = value;
            }
        }
        public Vector2 NPCPos { get; private set; }
        public Vector2 NPCPivot { get; private set; }
        public Vector3 NPCModelRotation { get; private set; }
        public TextAnchor ContentAli { get; private set; }
        //修改型枚举值：一定不能改 -100
        //固定值不容于枚举数值定义，不能改 0
        //可改枚举数值定义 >0
        //范围为-10000~10000 9999个
        /// <summary>
        /// -10000~-100公共方块-不可改
        /// -100~0固定值公用边界-不可改
        /// 0~500 请求参数
        /// 500~5000特化固定值
        /// </summary>
        public enum SpecialContentType
        {
            TradeTreasure = -100,
            None = 0,                   //不用
            TradePrologue = 1,
            SpecialTaskContent = 10,
        }

        /// <summary>
        /// Cast straight from the row's integer with no range check, so a number that matches no
        /// member is kept as a raw enum value.
        /// </summary>
        public SpecialContentType SpecialContent { get; private set; }

        public CDialogNode.NodeType nodeType { get; private set; }

        public int ExecuteContinusly { get; private set; }

        public int ShowReward { get; private set; }
        //属性锁值对
        public Dictionary<string, int> SpecialOptions { get; private set; }

        /// <summary>
        /// 只有一个浅拷贝
        /// </summary>
        /// <param name="other"></param>
        public DCDialogInfo(DCDialogInfo other)
        {
            // Fields are written directly rather than through the guarded setters, so the copy is
            // made whatever CanChangeData holds, and the flag itself is carried over.
            CanChangeData = other.CanChangeData;
            //无法修改的可以直接赋值
            mID = other.mID;
            nodeType = other.nodeType;
            mBG = other.mBG;
            mBGColor = other.mBGColor;
            mSubPanelBGColor = other.mSubPanelBGColor;
            // In a new instance the backing list is null, so the Content getter creates an empty
            // list and Clear has nothing to remove; the loop then fills that fresh list with the
            // source's strings.
            if (Content != null)
                Content.Clear();
            for (int i = 0; i < other.Content.Count; i++)
                Content.Add(other.Content[i]);
            ContentAli = other.ContentAli;
            mNPCName = other.mNPCName;
            mNPCImg = other.mNPCImg;
            // These lists, together with SpecialOptions and OverrideParams further down, are
            // copied by reference, so adding or removing entries on either node changes both. Only
            // Content is separate.
            mOptions = other.mOptions;
            mOpenPanel = other.mOpenPanel;
            mHidePanel = other.mHidePanel;
            mPanelBtnID = other.mPanelBtnID;
            mSelfDialog = other.mSelfDialog;
            NPCPos = other.NPCPos;
            NPCPivot = other.NPCPivot;
            NPCModelRotation = other.NPCModelRotation;
            SpecialContent = other.SpecialContent;
            ExecuteContinusly = other.ExecuteContinusly;
            ShowReward = other.ShowReward;
            SpecialOptions = other.SpecialOptions;
            OverrideParams = other.OverrideParams;
        }

        /// <summary>
        /// The result shares every list except Content with this node, as the copy constructor
        /// describes.
        /// </summary>
        public DCDialogInfo Clone()
        {
            return new DCDialogInfo(this);
        }

        public DCDialogInfo(XMLNode table)
        {
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			// NodeType is cast from the parsed integer, so 0 is used whenever IntParse returns its
			// default.
			nodeType = (CDialogNode.NodeType)API.StringHelper.IntParse(table.GetValue("@NodeType"), 0);
			ExecuteContinusly = API.StringHelper.IntParse(table.GetValue("@ExecuteContinusly"), 0);
			ShowReward = API.StringHelper.IntParse(table.GetValue("@ShowReward"), 0);
			mBG = table.GetValue("@BG");
			mBGColor = API.StringHelper.ColorParse(table.GetValue("@BGColor"));
			mSubPanelBGColor = API.StringHelper.ColorParse(table.GetValue("@SubPanelBGColor"));
			SpecialContent = (SpecialContentType)API.StringHelper.IntParse(table.GetValue("@SpecialContent"), 0);
			mContent = ParseStringList( table.GetValue("@Content"),';');
            // An empty or absent value gives MiddleLeft. Any other value is parsed as an integer
            // and cast, so an explicit "0" gives TextAnchor value 0, which is UpperLeft.
            string contentAli_anchor = table.GetValue("@ContentAli");
            if (string.IsNullOrEmpty(contentAli_anchor))
                ContentAli = TextAnchor.MiddleLeft;
            else
                ContentAli = (TextAnchor)API.StringHelper.IntParse(contentAli_anchor, 0);
			mNPCName = table.GetValue("@NPCName");
			mNPCImg = table.GetValue("@NPCImg");
			mOptions = ParseListII<SI_ItemInfo>( table.GetValue("@Options"),';');
			mOpenPanel = table.GetValue("@OpenPanel");
			// HidePanel is the only list here that is split on commas.
			mHidePanel = ParseStringList( table.GetValue("@HidePanel"),',');
			mPanelBtnID = ParseListII<SI_ItemInfo>( table.GetValue("@PanelBtnID"),';');
			mSelfDialog = API.StringHelper.IntParse(table.GetValue("@SelfDialog"), 0);
			NPCPos = API.StringHelper.ParseVector2(table.GetValue("@NPCPos"));
			NPCPivot = API.StringHelper.ParseVector2(table.GetValue("@NPCPivot"));
			NPCModelRotation = API.StringHelper.ParseVector3(table.GetValue("@NPCModelRotation"));
			OverrideParams = ParseListII<SS_ItemInfo>( table.GetValue("@OverrideParams"),',');

            
            // In this constructor SpecialOptions is still null, so Clear is skipped. If lstArr is
            // null, SpecialOptions stays null instead of becoming empty.
            List<SI_ItemInfo> lstArr = ParseListII<SI_ItemInfo>(table.GetValue("@SpecialOptions"), ';');
            if (SpecialOptions != null)
                SpecialOptions.Clear();
            if (lstArr != null)
            {
                if (SpecialOptions == null)
                    SpecialOptions = new Dictionary<string, int>();
                for (int i = 0; i < lstArr.Count; i++)
                {
                    // When a name repeats, the later entry wins. Example: two entries named A with
                    // values 1 and then 5 leave A mapped to 5.
                    if (SpecialOptions.ContainsKey(lstArr[i].ItemName))
                        SpecialOptions[lstArr[i].ItemName] = lstArr[i].ItemVaule;
                    else
                        SpecialOptions.Add(lstArr[i].ItemName, lstArr[i].ItemVaule);
                }
            }
        }
    }
}

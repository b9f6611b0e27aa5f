/*
 * Shows a building's name, level and description, plus a scrolling list of per-level details.
 * OnShow reads four values from the VarStore in a fixed order: an InnerCityBuildInfo, a BuildUnit,
 * a BaseBuildDetail and an int level. SetDetail rebuilds the tile header labels and refills the
 * looping list with one row per detail entry, marking the row for the current level. It runs again
 * whenever the detail object raises MoveBuild. OnDestroy removes that listener and calls Destry on
 * the detail object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using Civilization.GameLogic.BuildDetailsLogic;
using Civilization.Core.Helpers;
using Civilization.Launch.Helpers;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.UI
{
    public class BuildDetailsPanel : IPanel
    {
        //事件
        public const int MoveBuild = 10001;
        /// <summary>
        /// MoveBuild is the only one of these event IDs this panel listens for; it triggers
        /// OnFinish.
        /// </summary>
        public const int GetMoreDetails = 10002;
        public const int CanleBuild = 10003;
        private Button mClose;
        private CText mName;
        private CText mDescribe;

        private InnerCityBuildInfo mBuildInfo;
        private BuildUnit mBuildUnit;
        public BaseBuildDetail baseBuild;
        /// <summary>
        /// One-based level; SetDetail turns it into a zero-based row index for RefillCells.
        /// </summary>
        public int level = 1;
        LoopVerticalScrollRect loopVertical;
        /// <summary>
        /// Template label that SetTile clones once for each tile header.
        /// </summary>
        CText mTempTex;
        /// <summary>
        /// Holds the current header clones so the next SetTile can destroy them first.
        /// </summary>
        List<CText> mTiles = new List<CText>();
        public BuildDetailsPanel() : base("BuildDetailsPanel", true)
        {

        }
        public override void OnStart()
        {
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mName = GetChild<CText>("Name");
            mDescribe = GetChild<CText>("Describe");
            loopVertical= GetChild<LoopVerticalScrollRect>("MoreDeatails/LoopVerticalScrollRect");
            loopVertical.SetCellClass<BuildDetailsItemCell>();
            mTempTex = GetChild<CText>("MoreDeatails/Tiles/CText");
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Rewinds the store so the untyped reads below start from the first value. They
                // depend on the order in which the caller filled it.
                varStore.Position = 0;
                mBuildInfo = varStore.GetObject() as InnerCityBuildInfo;
                if (mBuildInfo == null)
                {
                    LogHelper.LogError("BuildInfo is null");
                }
                mBuildUnit = varStore.GetObject() as BuildUnit;
                if (mBuildUnit == null)
                {
                    LogHelper.LogError("BuildUnit is null");
                }
                // Runs even if either value is missing; SetBuildInfo itself skips when either one
                // is null.
                SetBuildInfo();
                baseBuild = varStore.GetObject() as BaseBuildDetail;
                // The level is read whether or not baseBuild was found.
                level = varStore.GetInt();
                if (baseBuild != null)
                {
                    baseBuild.AddEventListener(MoveBuild, OnFinish);
                    SetDetail();
                }
                else
                {
                    LogHelper.LogError("BaseBuildDetail is null");
                }
            }
        }

        void OnFinish(BubbleEventBase bEvent)
        {
            SetDetail();
        }
        //打开展示面板
        void SetBuildInfo()
        {
            if (mBuildUnit != null && mBuildInfo != null)
            {
                // Building name, five spaces, then the localized level string built from the
                // unit's current level.
                mName.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mBuildInfo.BuildName), "     ",API.Text.GetUIString("UIBuildUpGrade0",mBuildUnit.GetLevel()));
                mDescribe.text = API.Text.GetUIString(mBuildInfo.BuildDescribe);
            }
        }
        //打开 详情面板
        void SetDetail()
        {
            if (baseBuild != null)
            {
                SetTile();
                List<BuildDetailsItemData> items = new List<BuildDetailsItemData>();
                int dLevel = 1;
                // dLevel numbers the rows 1, 2, 3 and so on in enumeration order. For example,
                // with level 3 and four entries, only the third row is flagged as current.
                foreach (KeyValuePair<int, VarStore> kv in baseBuild.GetData())
                {
                    BuildDetailsItemData item = new BuildDetailsItemData(level == dLevel, dLevel++, kv.Value, baseBuild.GetTileList());
                    items.Add(item);
                }
                // Inertia stays off while the cells are refilled; NextFrameSet turns it back on.
                loopVertical.inertia = false;
                loopVertical.SetObjectsToFill(new System.Collections.ArrayList(items));
                // With level 3 this starts the list at cell index 2, the current level's row.
                loopVertical.RefillCells(level - 1);
                //此处必须等下一帧
                API.NextFrame.Add(10, NextFrameSet);
            }


        }
        //见行数设置更新到下一帧
        void NextFrameSet(VarStore varStore)
        {
            // Unregisters itself so inertia is restored only once for each SetDetail call.
            API.NextFrame.Remove(NextFrameSet);
            loopVertical.inertia = true;
        }
        //生成地块信息
        void SetTile()
        {
            // Destroys the previous header labels so repeated calls from MoveBuild do not stack
            // duplicates.
            foreach (CText old in mTiles)
            {
                if (old != null)
                {
                    GameObject.Destroy(old.gameObject);
                }
            }
            mTiles.Clear();
            // Built with index 0 and not marked current; it only supplies the tile strings and
            // layout.
            BuildDetailsItemData item = new BuildDetailsItemData(false, 0, baseBuild?.GetTileVar(), baseBuild?.GetTileList());
            // Makes one label per tile. Text comes from Content at index i, and position and width
            // come from TileInfo at index i.
            for (int i = 0; i < item.Count; i++)
            {
                CText cText = GetCText();
                if (cText != null)
                {
                    mTiles.Add(cText);
                    cText.text = item.Content.GetString(i);
                    // Resets rotation and scale so the clone does not carry over any transform
                    // from the template.
                    cText.transform.rotation =Quaternion.identity ;
                    cText.transform.transform.localScale = Vector3.one;
                    SetTransform(cText, item.TileInfo[i].Position, item.TileInfo[i].Width);
                }

            }
        }

        void SetTransform(CText cText, Vector3 postion, float width)
        {
            if (cText != null)
            {
                cText.gameObject.SetActive(true);
                // Passing false keeps the clone's local values while placing it next to the
                // template.
                cText.transform.SetParent(mTempTex.transform.parent, false);
                RectTransform rect = cText.GetComponent<RectTransform>();
                if (rect != null)
                {
                    // Centre anchors make the anchored position an offset from the parent's
                    // centre; the height is fixed at 30.
                    rect.anchorMax = new Vector2(0.5f, 0.5f);
                    rect.anchorMin = new Vector2(0.5f, 0.5f);
                    rect.anchoredPosition3D = postion;
                    rect.sizeDelta = new Vector2(width, 30);
                }
                
            }
        }
        CText GetCText()
        {
            if (mTempTex != null)
            {
                // Returns null when no template was found, and SetTile then skips that tile.
                return Helper.Asset.Instantiate(mTempTex) as CText;
            }
            return null;
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        public override void OnDestroy()
        {
            mTiles.Clear();
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (loopVertical != null)
            {
                loopVertical.ClearCells();
            }
            if (baseBuild != null)
            {
                // Removes the listener before Destry so the detail object can no longer call back
                // into this panel.
                baseBuild.RemoveEventListener(MoveBuild, OnFinish);
                baseBuild.Destry();
            }
            base.OnDestroy();
        }
        private void OnClickCloseHandler()
        {
            // Asks the owner to close the panel; this method does not hide or destroy anything
            // itself.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
    }
}

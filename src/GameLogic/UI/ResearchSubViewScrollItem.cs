/*
 * Renders one ResItem in the research result list: its coordinates, its distance from a reference
 * point, and its owner and alliance names coloured by map relation. Init looks up the widgets and
 * hooks the go button, SetData fills them, and Destroy unhooks the button. Pressing go bubbles an
 * event carrying the cell's data and index, which ResearchPanelSubView passes on and uses to
 * select the cell.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ResearchSubViewScrollItem : ScrollCellBase{

        public const int ResearchSubViewScrollItemGoBtnClickEvent = 20002;

        CText mOwnerName;
        CText mAllianceName;
        CText mLocationStr;
        CText mDistanceStr;
        Button mBtnGo;
        CImage mSelectedImg;
        CImage mResearchedImg;
        public override void Init()
        {
            //Get
            mOwnerName = GetChild<CText>("Owner/OwnerName");
            mAllianceName = GetChild<CText>("Alliance/AllianceName");
            mLocationStr = GetChild<CText>("Position/location");
            mDistanceStr = GetChild<CText>("Position/Distance");
            mBtnGo = GetChild<Button>("BtnGo");
            if (mBtnGo != null)
            {
                mBtnGo.onClick.AddListener(OnBtnClick);
            }
            mSelectedImg = GetChild<CImage>("imgSelected");
            mResearchedImg = GetChild<CImage>("ResearchedImg");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // This is set before the type check, so the highlight follows Selected even when the
            // value is not a ResItem.
            if (mSelectedImg != null)
            {
                mSelectedImg.gameObject.SetActive(Selected);
            }
            ResItem data = value as ResItem;
            if (data != null)
            {
                if (mLocationStr != null)
                {
                    mLocationStr.text = API.Text.GetUIString("UIRedeploy_Info", data.x, data.y);
                }            
                // Distance is measured from the main city unless a ResearchPanelService instance
                // exists, in which case its static CenterX and CenterY are used.
                int posx = API.Role.MainCityPos.x;
                int posy = API.Role.MainCityPos.y;
                ResearchPanelService tService = API.UIService.Get<ResearchPanelService>();
                if(tService != null)
                {
                    posx = ResearchPanelService.CenterX;
                    posy = ResearchPanelService.CenterY;
                }
                Vector2 pos1 = new Vector2(data.x, data.y);
                Vector2 pos2 = new Vector2(posx, posy);
                if (mDistanceStr != null)
                {
                    // Straight-line distance truncated to an int: item (13,14) against centre
                    // (10,10) gives offset (3,4) and shows 5; against (12,13) the distance is
                    // about 1.41 and shows 1.
                    mDistanceStr.text = API.Text.GetUIString("UI_Research_14", (int)(pos1 - pos2).magnitude);
                }
                if (mAllianceName != null)
                {
                    // A null or empty player name shows a fixed UI string instead, and an empty
                    // alliance name leaves the alliance text blank.
                    if (string.IsNullOrEmpty(data.playerName))
                    {
                        mOwnerName.text = API.Text.GetUIString("ResearchSubViewScrollItem1");
                    }
                    else
                    {
                        mOwnerName.text = data.playerName;

                    }
                    if (string.IsNullOrEmpty(data.allianceName))
                    {
                        mAllianceName.text = string.Empty;
                    }
                    else
                    {
                        mAllianceName.text = data.allianceName;
                    }
                    // Both names share one colour from the relation lookup, which gets the
                    // coordinates, both names, an empty string and TileAds.GRID_BELONG_NULL.
                    Color relationColor = API.MapRelationTools.GetSceneRelationColor(data.x, data.y, data.allianceName, data.playerName, string.Empty, TileAds.GRID_BELONG_NULL);
                    mOwnerName.color = relationColor;
                    mAllianceName.color = relationColor;
                }                
            }
        }

        public override void Destroy()
        {
            if (mBtnGo != null)
            {
                mBtnGo.onClick.RemoveListener(OnBtnClick);
                mBtnGo = null;
            }
            mOwnerName = null;
            mAllianceName = null;
            mLocationStr = null;
            mDistanceStr = null;
            base.Destroy();
        }

        void OnBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            // The data object goes in before the index, and the panel reads the index back with
            // GetInt(1), so this order must stay.
            store.AddObject(GetData());
            store.AddInt(index);
            BubbleEvent bubbleEvent = new BubbleEvent(ResearchSubViewScrollItemGoBtnClickEvent, store);
            DispatchEvent(bubbleEvent);
        }
    }
}

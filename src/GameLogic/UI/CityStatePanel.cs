/*
 * Shows a scrolling list of buff sections for the map area at a given position. OnShow reads x, y
 * and a button type from the VarStore. It then stacks a climate section, a capture section for S,
 * A and B areas, and, for the player's own cities, a gain section that arrives later through an
 * asynchronous buff query. Each section is a CityBuffPart added to a shared list. The heights in
 * that list set the vertical offset of the next section and the grid cell height computed by
 * SetGroupSize.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Interface;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Buff;


namespace Civilization.GameLogic.UI
{
    public class CityStatePanel : IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum CustomEventID
        {
            CANCEL = 99001,
        }

        private CButton CloseBtn;
        private GameObject ClimatePart;
        private GameObject CapturePart;
        private GameObject CityGainPart; 
        private GridLayoutGroup gridLayoutGroup;
        /// <summary>
        /// Holds the parts shown so far in top-to-bottom order; their heights drive the offsets and
        /// the grid size. It is cleared in OnStart.
        /// </summary>
        private List<CityBuffPart> list = new List<CityBuffPart>();
        public CityStatePanel() : base("CityStatePanel", true)
        {

        }

     



        public override void OnStart()
        {
            list.Clear();
            CloseBtn = GetChild<CButton>("Close");
            CloseBtn.onClick.AddListener(OnClosePanelHandler);
            gridLayoutGroup= GetChild<GridLayoutGroup>("LoopVerticalScrollRect/Content");
            ClimatePart = GetChild("LoopVerticalScrollRect/Content/Root/ClimatePart");
            CapturePart= GetChild("LoopVerticalScrollRect/Content/Root/CapturePart");
            CityGainPart = GetChild("LoopVerticalScrollRect/Content/Root/CityGainPart");

            ClimatePart.SetActive(false);
            CapturePart.SetActive(false);
            CityGainPart.SetActive(false);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            // Expected slots: 0 is x, 1 is y and 2 is the RedeployPanel button type.
            int PosX = varStore.GetInt(0);
            int Posy = varStore.GetInt(1);
            var buttontype = (RedeployPanel.ShowButtonType)varStore.GetInt(2);

            var area = GetArea(PosX, Posy);

            // With no area at the position, no part is added and the grid is sized from the
            // current list.
            if (area!=null)
            {
                RectTransform rt = ClimatePart.GetComponent<RectTransform>();
                // The part is anchored at the content's top-left, and its position values are half
                // its 642 by 100 size.
                rt.anchorMax = new Vector2(0, 1);
                rt.anchorMin = new Vector2(0, 1);
                rt.sizeDelta = new Vector2(642, 100);
                rt.anchoredPosition = new Vector2(321, -50);

                ClimatePart.SetActive(true);
                CityBuffPart part = new CityBuffPart(ClimatePart, CityBuffPart.PartType.STATICBUFF);
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(area);
                part.Open(vs);
                list.Add(part);

                if(area.type == AreaType.S || area.type == AreaType.A || area.type == AreaType.B)
                {
                    RectTransform rt2 = CapturePart.GetComponent<RectTransform>();
                    rt2.anchorMax = new Vector2(0, 1);
                    rt2.anchorMin = new Vector2(0, 1);
                    rt2.sizeDelta = new Vector2(642, 100);
                    // Placed directly below the climate part; for example, a climate part of
                    // height 120 puts this part at y -170.
                    rt2.anchoredPosition = new Vector2(321, -50 - part.GetHight());
                    CapturePart.SetActive(true);
                    CityBuffPart part2 = new CityBuffPart(CapturePart, CityBuffPart.PartType.CAPTUREBUFF);
                    VarStore vs2 = VarStore.CreateVarStore();
                    // The capture part is opened with the area ID rather than the Area object.
                    int ID = WorldMapManager.Instance.GetAreaId(PosX, Posy);
                    vs2.AddInt(ID);
                    part2.Open(vs2);
                    list.Add(part2);
                }
                // The gain query runs only for the player's MainCity, SubCity_Mine or
                // FuShuCity_Mine button types, and it passes the main city UID rather than the
                // shown position.
                if (buttontype == RedeployPanel.ShowButtonType.MainCity || buttontype == RedeployPanel.ShowButtonType.SubCity_Mine || buttontype == RedeployPanel.ShowButtonType.FuShuCity_Mine)
                {
                    API.Buff.QueryCityBuff(API.Role.MainCityUID, QUERYTYPE.BUFF, OnBuffLoadHanlder);
                }
            }
            // The grid is sized now from the parts added so far; the buff callback sizes it again
            // after adding its own part.
            SetGroupSize();
        }


        private void SetGroupSize()
        {
            // The cell height is the sum of the part heights; for example, parts of 100 and 80
            // give a 642 by 180 cell.
            float size = 0;
            for (int i = 0; i < list.Count; i++)
            {
                size += list[i].GetHight();
            }
            gridLayoutGroup.cellSize = new Vector2(642, size) ;
        }

        /// <summary>
        /// A null buff object adds no part, but the grid is still resized.
        /// </summary>
        private void OnBuffLoadHanlder(string strUID, BuffObject obj)
        {
            if(obj!=null)
            {
                RectTransform rt = CityGainPart.GetComponent<RectTransform>();
                rt.anchorMax = new Vector2(0, 1);
                rt.anchorMin = new Vector2(0, 1);
                rt.sizeDelta = new Vector2(642, 100);
                // Offset by the sum of all earlier parts' heights, so the gain part sits below
                // every part already shown.
                float offset = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    offset += list[i].GetHight();
                }
                rt.anchoredPosition = new Vector2(321, -50 - offset);

                CityGainPart.SetActive(true);
                CityBuffPart part = new CityBuffPart(CityGainPart, CityBuffPart.PartType.GAINBUFF);
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(obj);
                part.Open(vs);
                list.Add(part);
            }
            SetGroupSize();

        }




        /// <summary>
        /// Converts the map position to an area ID, then looks up that area.
        /// </summary>
        private Area GetArea(int PosX, int Posy)
        {
            ushort ID = WorldMapManager.Instance.GetAreaId(PosX, Posy);
            return WorldMapManager.Instance.GetArea(ID);   
        }




        /// <summary>
        /// Closing is requested through a bubbled UI event rather than by hiding the panel here.
        /// </summary>
        private void OnClosePanelHandler()
        {
           
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }


        public override void OnHide()
        {
            base.OnHide();
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}

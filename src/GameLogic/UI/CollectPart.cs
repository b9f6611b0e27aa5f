/*
 * Drives the collection tab. On every Open it rebuilds a scroll list of four march purposes and
 * rewrites a tip with the remaining collect, search and salvage counts and the double silver and
 * double experience counts. OnStart only looks up the widgets and sets CollectItemScoll as the
 * cell class, so Open must come after OnStart.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    public class CollectPart : ISubUI
    {
        private CText mTipsTxt;
        private LoopVerticalScrollRect loopVerticalScrollRect;
        public CollectPart(UnityEngine.GameObject go) : base(go)
        {
        }
        public override void OnStart()
        {
            loopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            loopVerticalScrollRect.SetCellClass<CollectItemScoll>();
            mTipsTxt = GetChild<CText>("imgShadow/TxTScrollView/Viewport/Content");
        }
        private void ShowItems()
        {
            DItemPicSer itemSer = API.Serial.GetXmlSerializer<DItemPicSer>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            // The list is rebuilt only when the scroll rect and both table serializers are
            // available; otherwise the previous cells stay.
            if (loopVerticalScrollRect != null && heroSer != null && itemSer != null)
            {
                System.Collections.Generic.List<CollectItemScollData> list = new System.Collections.Generic.List<CollectItemScollData>();
                CollectItemScollData collect = new CollectItemScollData(ServerData.MarchType.PURPOSE_TYPE_COLLECT);
                CollectItemScollData search = new CollectItemScollData(ServerData.MarchType.PURPOSE_TYPE_SEARCH);
                CollectItemScollData train = new CollectItemScollData(ServerData.MarchType.PURPOSE_TYPE_TRAIN);
                CollectItemScollData salvage = new CollectItemScollData(ServerData.MarchType.PURPOSE_TYPE_SALVAGE);


                // Cells appear in this fixed order: collect, search, train, salvage.
                list.Add(collect);
                list.Add(search);
                list.Add(train);
                list.Add(salvage);


                loopVerticalScrollRect.ClearCells();
                loopVerticalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(list));
                loopVerticalScrollRect.RefillCells();
            }

            Service.CollectDataService service = API.DataService.Get<Service.CollectDataService>();
            if (service != null && mTipsTxt != null)
            {
                // The placeholders are filled with the search, salvage and collect counts in that
                // order, then with the double silver and double experience counts.
                mTipsTxt.text = API.Text.GetUIString("UI_WildExploreDesc", service.GetLeftCount(ServerData.CollectType.CT_SEARCH), service.GetLeftCount(ServerData.CollectType.CT_SALVAGE), service.GetLeftCount(ServerData.CollectType.CT_COLLECT), API.Role.DoubleSilverLeftCount, API.Role.DoubleExpLeftCount);
            }
        }
        public override void Open(VarStore store)
        {
            // Content is refreshed before base.Open runs.
            ShowItems();
            base.Open(store);
        }
        public override void Close()
        {
            base.Close();
        }
        public override void OnDestroy()
        {

            if (loopVerticalScrollRect != null)
            {
                // Cells are cleared before the reference is dropped.
                loopVerticalScrollRect.ClearCells();
                loopVerticalScrollRect = null;
            }
            base.OnDestroy();
        }
    }
}

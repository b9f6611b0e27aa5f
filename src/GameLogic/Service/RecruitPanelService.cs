/*
 * Runs the soldier recruitment panel for one army. Start takes a city id and an army id from its
 * parameters and shows RecruitPanel; once the panel reports AFTER_SHOW, the service asks the
 * server for the army's recruit data. OnRecruitTimes parses the S2C_MSG_ARMY reply into the
 * generals to refill and the summed resource costs. Confirming either sends the panel's request or
 * shows a not-enough-resources message. The network callback lives from Create to Destroy, and the
 * panel listeners from Start to Stop.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.Service
{
    public class RecruitPanelService : BaseService
    {
        #region mPanel

        /// <summary>
        /// 招募面板
        /// </summary>
        private RecruitPanel mPanel;

        /// <summary>
        /// Both are set by Start from its first two string parameters, and strArmyId is the id sent
        /// in the recruit query.
        /// </summary>
        string strCityId;
        string strArmyId;

        #endregion

        public RecruitPanelService() {
           
        }


        public override bool Create()
        {
            if (base.Create())
            {                
                API.Recived.RegistCustomCallback(NetConst.S2C_MSG_ARMY, OnArmyHandler);
                return true;
            }
            return false;
        }

        void OnArmyHandler(VarStore args)
        {
            int p = 2;
            // Slot 2 holds the sub-message; replies other than the recruit-query and cancel
            // sub-types are ignored, and p is 3 when a parser starts.
            FormationService.SC_SUB_MSG sub = (FormationService.SC_SUB_MSG)args.GetInt(p++);
            switch (sub)
            {
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_QUERY_RECRUIT:
                    {
                        OnRecruitTimes(p, args);
                    }
                    break;
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_CANCEL_RECRUIT:
                    {
                        OnCancelRecruit(p, args);
                    }
                    break;
            }
        }

        void QueryRecruit(string strArmyId)
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The query body is the CS_SUB_MSG_ARMY_QUERY_RECRUIT code followed by the army id as
            // a string.
            varStore.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_QUERY_RECRUIT);
            varStore.AddString(strArmyId);
            Helper.Net.SendCustom(NetConst.C2S_MSG_ARMY, varStore);
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // varStore must not be null and must begin with the city id and then the army id
                // as strings, read with the store's cursor; the same store is then handed to
                // ShowPanel.
                strCityId = varStore.GetString();
                strArmyId = varStore.GetString();

                mPanel = Helper.GUI.ShowPanel<RecruitPanel>(varStore);
                // 添加事件监听
                mPanel.AddEventListener((int)UIEventID.OK, OnSureRecruit);
                mPanel.AddEventListener((int)UIEventID.AFTER_SHOW, OnShowPanelHandler);
                return true;
            }
            return false;
        }

        void OnShowPanelHandler(BubbleEventBase bEvent)
        {
            // The query waits for AFTER_SHOW so that the reply finds mPanel ready to display it.
            QueryRecruit(strArmyId);
        }

        void OnSureRecruit(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if(null != evt && null != evt.data && evt.data.GetCount() > 0)
            {
                // Position is reset so that slot 0, the panel's resource flag, is read first even
                // if the store was read before.
                evt.data.Position = 0;
                // 当前资源是否足够
                bool isEnouph = evt.data.GetBool();
                if (isEnouph)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    // Everything after the flag, from slot 1 to the end, is copied and sent as the
                    // C2S_MSG_ARMY request; for example, data [true, a, b, c] sends [a, b, c].
                    varStore.Copy(evt.data, 1, evt.data.GetCount() - 1);
                    Helper.Net.SendCustom(NetConst.C2S_MSG_ARMY, varStore);
                }
                else
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UILessResNotRecruit"), SystemType.Text, false);
                }
            }
        }

        void OnRecruitTimes(int p, VarStore args)
        {

            List<General> list = new List<General>();
            List<int> listPosition = new List<int>();
            // The layout from slot 3 is a general count, then five slots per general (uid, army
            // id, current soldiers, position, max soldiers), then a cost count, then two slots per
            // cost (type, Int64 amount), then the population needed; with 2 generals, the cost
            // count is at slot 14. The fields of a general that is not found locally are still
            // consumed, which keeps the slots aligned.
            int nCount = args.GetInt(p++);
            for (int i = 0; i < nCount;++i)
            {
                string generalUID = args.GetString(p++);
                string strArmyID = args.GetString(p++);
                int armyCurSoldier = args.GetInt(p++);
                int position = args.GetInt(p++);
                int armyMaxSoldier = args.GetInt(p++);

                General general = GetGeneralByUID(generalUID);
                if (null != general)
                {
                    // The current and maximum soldier counts from the reply overwrite the cached
                    // General's values.
                    general.nCurSoldiers = armyCurSoldier;
                    general.nMaxSoldiers = armyMaxSoldier;
                    list.Add(general);
                    listPosition.Add(position);
                }
            }

            long needFood = 0, needWood = 0, needIron = 0, needMoney = 0;
            long needSoldier = 0, needGolder = 0, needJade = 0;
            int needUnitNums   = 0; //所需的人口
            nCount = args.GetInt(p++);
            for (int i = 0; i < nCount; ++i)
            {
                int type = args.GetInt(p++);
                long amount = args.GetInt64(p++);
                // Amounts of the same type are summed, so two food entries of 100 and 50 give
                // needFood 150, and types not listed are skipped.
                switch(type)
                {
                case (int)Graphic.GoodsType.Type_Food:      needFood  += amount; break;
                case (int)Graphic.GoodsType.Type_Wood:      needWood  += amount; break;
                case (int)Graphic.GoodsType.Type_Iron:      needIron  += amount; break;
                case (int)Graphic.GoodsType.Type_Money:     needMoney += amount; break;

                case (int)Graphic.GoodsType.Type_Soldier:  needSoldier+= amount; break;
                case (int)Graphic.GoodsType.Type_Gold: needGolder+= amount; break;
                case (int)Graphic.GoodsType.Type_Jade: needJade+= amount; break;
                }
            }

            needUnitNums = args.GetInt(p++); // 所需的人口

            // The panel stays open only if some general still has room for soldiers; if none does,
            // including when no general was found, the service closes itself.
            bool hasEmptySolider = false;
            for (int i = 0; i < list.Count;++i)
            {
                General general = list[i];
                if(null != general)
                {
                    if(general.nCurSoldiers < general.nMaxSoldiers)
                    {
                        hasEmptySolider = true;
                        break;
                    }
                }
            }

            if (!hasEmptySolider)
            {
                // 关闭武将招募界面
                API.UIService.Close<RecruitPanelService>();
            }
            else
            {
                if (null != mPanel)
                {
                    // The panel reads this order: food, wood, iron and money as Int64, population
                    // as int, then soldier, gold and jade as Int64.
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt64(needFood);
                    varStore.AddInt64(needWood);
                    varStore.AddInt64(needIron);
                    varStore.AddInt64(needMoney);
                    varStore.AddInt(needUnitNums);
                    varStore.AddInt64(needSoldier);
                    varStore.AddInt64(needGolder);
                    varStore.AddInt64(needJade);
                    mPanel.ShowRecruitInfo(varStore, list);
                }
            }
        }

        General GetGeneralByUID(string strUID)
        {
            if(API.DataService.StateRunning<GeneralInfoService>())
            {
                // Returns null when GeneralInfoService is not running, and OnRecruitTimes then
                // drops that general.
                return API.DataService.Get<GeneralInfoService>().GetGeneralByUID(strUID);
            }
            return null;
        }

        void OnCancelRecruit(int p, VarStore args)
        {

        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is kept after hiding and is cleared only in Destroy.
                mPanel.RemoveEventListener((int)UIEventID.OK, OnSureRecruit);
                mPanel.RemoveEventListener((int)UIEventID.AFTER_SHOW, OnShowPanelHandler);
                Helper.GUI.HidePanel<RecruitPanel>();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Removes the army callback, matching its registration in Create.
                API.Recived.UnRegistCustomCallback(NetConst.S2C_MSG_ARMY, OnArmyHandler);
                Helper.GUI.DestroyPanel<RecruitPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }       
    }
}

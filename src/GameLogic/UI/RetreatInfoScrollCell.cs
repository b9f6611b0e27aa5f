/*
 * Fills one row of a scrolling list with a marching army's hero, troop count, status, start and
 * end positions and an action button. Clicks on the row become map jumps, server messages or
 * bubbled selection events. Init must run first, because it looks up every child widget and
 * attaches the click listeners that Destroy later removes. SetData then stores the row's
 * RetreatInfoCellData and decides what is shown. It goes by the army's relation, its dynamic
 * state, whether the ruins battle service hides the destination, and any auto-army state known for
 * its UID. The button's meaning is kept in mRetreatKind, which SetData sets and OnClickRetreat
 * reads and advances.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class RetreatInfoScrollCell : UnityEngine.UI.Extends.ScrollCellBase
    {
        /// <summary>
        /// Event id carried by every BubbleEvent this cell dispatches. Listeners get the row's data
        /// as the first object, and in the confirmed-return path also an int 1 after it.
        /// </summary>
        public const int RetreatInfoCell_Selected = 1001;

        /// <summary>
        /// Row data from the last SetData call. The click handlers read it, so they rely on SetData
        /// having run.
        /// </summary>
        RetreatInfoCellData data;
        UnityEngine.UI.Extends.CPhotoImage mImageRetreat;
        UnityEngine.UI.Extends.CText mTextHPRetreat;
        UnityEngine.UI.Extends.CText mTextStateRetreat;
        UnityEngine.UI.Extends.CText mTextStartPosRetreat;
        UnityEngine.UI.Extends.CText mTextEndPosRetreat;
        UnityEngine.UI.Extends.CText mTextName;
        UnityEngine.UI.Button mBtnRetreat;
        UnityEngine.UI.Extends.CText mTextRetreat;
        UnityEngine.UI.Button mBtnCancelAuto;
        UnityEngine.UI.Extends.CText mAutoStateTxt;
        GameObject mAutoStateGo;
        UnityEngine.UI.Button mBtnFrom;
        UnityEngine.UI.Button mBtnGoto;
        /// <summary>
        /// Current role of the main button: send a return, already returning (next click asks for
        /// confirmation), or just look.
        /// </summary>
        RetreatKind mRetreatKind;
        /// <summary>
        /// Game config value MarchArmyRetreat, parsed once in Init and passed as an argument to the
        /// MainPanel_ReturnWarning text.
        /// </summary>
        int nRetreat = 0;
        public override void Init()
        {
            mImageRetreat = this.GetChild<UnityEngine.UI.Extends.CPhotoImage>("Hero/Image");
            mTextHPRetreat = this.GetChild<UnityEngine.UI.Extends.CText>("Hero/HP");
            mTextStateRetreat = this.GetChild<UnityEngine.UI.Extends.CText>("Hero/State");
            mTextName = this.GetChild<UnityEngine.UI.Extends.CText>("Hero/Name");

            mTextStartPosRetreat = this.GetChild<UnityEngine.UI.Extends.CText>("From/pos");
            mBtnFrom = this.GetChild<UnityEngine.UI.Button>("From");
            mBtnFrom.onClick.AddListener(OnClickFrom);

            mBtnGoto = this.GetChild<UnityEngine.UI.Button>("Goto");
            mBtnGoto.onClick.AddListener(OnClickGoto);
            mTextEndPosRetreat = this.GetChild<UnityEngine.UI.Extends.CText>("Goto/pos");

            mBtnRetreat = this.GetChild<UnityEngine.UI.Button>("BackButton");
            ((UnityEngine.Events.UnityEvent)mBtnRetreat.onClick).AddListener(OnClickRetreat);

            mBtnCancelAuto = this.GetChild<UnityEngine.UI.Button>("CancelAutoBtn");
            // CancelAutoBtn is optional in the prefab, so every use of it is null-checked.
            if (mBtnCancelAuto != null)
            {
                ((UnityEngine.Events.UnityEvent)mBtnCancelAuto.onClick).AddListener(OnClickCancelAuto);
            }
            mAutoStateGo = this.GetChild("Hero/AutoState");
            mAutoStateTxt = this.GetChild<UnityEngine.UI.Extends.CText>("Hero/AutoState/Txt");
            mTextRetreat = this.GetChild<UnityEngine.UI.Extends.CText>("BackButton/Name (2)");
            // The 0 is handed to IntParse together with the config string.
            nRetreat = API.StringHelper.IntParse(API.Text.GetGameConfigString("MarchArmyRetreat"), 0);
        }
        void OnClickFrom()
        {
            if (Civilization.GameLogic.Scene.World.WorldMapManager.Instance != null)
            {
                // Both coordinates must be above 0.1, so (0,0) or a position with one zero axis,
                // such as (0,35), is treated as unknown and no jump happens.
                if (data.verStartPos.x > 0.1f && data.verStartPos.y > 0.1f)
                {
                    Civilization.GameLogic.Scene.World.WorldMapManager.Instance.OnWorldMapGotoPos((int)data.verStartPos.x, (int)data.verStartPos.y, true, false, 0, 0);
                }
            }
        }
        /// <summary>
        /// Same rule as OnClickFrom, but it jumps to the march destination instead of its origin.
        /// </summary>
        void OnClickGoto()
        {
            if (Civilization.GameLogic.Scene.World.WorldMapManager.Instance != null)
            {
                if (data.verEndPos.x > 0.1f && data.verEndPos.y > 0.1f)
                {
                    Civilization.GameLogic.Scene.World.WorldMapManager.Instance.OnWorldMapGotoPos((int)data.verEndPos.x, (int)data.verEndPos.y, true, false, 0, 0);
                }
            }
        }

        void OnClickCancelAuto()
        {
            if (data == null)
            {
                return;
            }
            Civilization.Core.Var.VarStore vars = Civilization.Core.Var.VarStore.CreateVarStore();
            // The message payload is the int 50 followed by the army UID, sent as a custom map
            // message.
            vars.AddInt(50);
            vars.AddString(this.data.strArmyUID);
            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, vars);
        }
        /// <summary>
        /// Only an own army can start a return. For it, the first click in MainPanel_Return state
        /// bubbles the selection at once and then relabels the button as returning. Any later
        /// click, or a click while the army is already returning, opens an OK/Cancel box instead.
        /// Other relations just bubble the data so a listener can show the army. When mTextRetreat
        /// is missing, clicks on an own army do nothing.
        /// </summary>
        void OnClickRetreat()
        {
            if(data.relation == Civilization.GameLogic.ServerData.MarchInfo.Relation.REL_TYPE_MINE)
            {
                if (mTextRetreat != null)
                {
                    if (mRetreatKind == RetreatKind.MainPanel_Return)
                    {
                        Civilization.Core.Var.VarStore vstore = Civilization.Core.Var.VarStore.CreateVarStore();
                        vstore.AddObject(data);
                        // The store is destroyed right after dispatch, so listeners must read its
                        // values during the event.
                        DispatchEvent(new Launch.Event.BubbleEvent(RetreatInfoCell_Selected, vstore));
                        vstore.Destroy();
                        mTextRetreat.text = API.Text.GetUIString("MainPanel_ReturnIng");
                        mRetreatKind = RetreatKind.MainPanel_ReturnIng;
                    }
                    else
                    {
                        // The store built here is passed to ShowMsgBox together with OnSureReturn
                        // as the confirmation callback.
                        Civilization.Core.Var.VarStore vstore = Civilization.Core.Var.VarStore.CreateVarStore();
                        vstore.AddObject(data);
                        vstore.AddInt(1);
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("MainPanel_ReturnWarning", nRetreat), MessageBoxType.OK_CANCEL, OnSureReturn, vstore);
                    }
                }
            }
            else
            {
                Civilization.Core.Var.VarStore vstore = Civilization.Core.Var.VarStore.CreateVarStore();
                vstore.AddObject(data);
                DispatchEvent(new Launch.Event.BubbleEvent(RetreatInfoCell_Selected, vstore));
            }
        }
        /// <summary>
        /// Runs on confirmation of the return warning. It appends the data and an int 1 to the
        /// store it receives, bubbles the selection, then destroys that store.
        /// </summary>
        void OnSureReturn(VarStore vstore)
        {
            vstore.AddObject(data);
            vstore.AddInt(1);
            DispatchEvent(new Launch.Event.BubbleEvent(RetreatInfoCell_Selected, vstore));
            vstore.Destroy();
        }
        public override void Destroy()
        {
            // The base cleanup runs before the listener removal below, so the button fields must
            // still be valid at that point.
            base.Destroy();
            ((UnityEngine.Events.UnityEvent)mBtnRetreat.onClick).RemoveListener(OnClickRetreat);
            mBtnFrom.onClick.RemoveListener(OnClickFrom);
            mBtnGoto.onClick.RemoveListener(OnClickGoto);
            if (mBtnCancelAuto != null)
            {
                ((UnityEngine.Events.UnityEvent)mBtnCancelAuto.onClick).RemoveListener(OnClickCancelAuto);
                mBtnCancelAuto = null;
            }
        }
        /// <summary>
        /// Labels the main button's role. The names match the UI string keys used for its text.
        /// </summary>
        public enum RetreatKind
        {
            MainPanel_Return,
            MainPanel_ReturnIng,
            MainPanel_Look
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // The cast leaves data null if value is not a RetreatInfoCellData. The position code
            // below reads data before the null check further down.
            data = value as RetreatInfoCellData;
            
            Service.RuinsBattleDataService service = API.DataService.Get<Service.RuinsBattleDataService>();

            // A start position of exactly (0,0) is shown as "???". Any other position is converted
            // to minimap coordinates and masked if the service reports it as invisible.
            if (data.verStartPos.x == 0 && data.verStartPos.y == 0)
            {
                mTextStartPosRetreat.text = "???";      // 未知来源
            }
            else
            {
                IntVector2 minimapPos = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.DataCoordToMiniMap((int)data.verStartPos.x, (int)data.verStartPos.y);
                // A null service shows the real coordinates, here and for the destination below.
                if (service != null && service.InvisiblePosInfo(minimapPos.x, minimapPos.y))
                {
                    mTextStartPosRetreat.text = "" + API.Text.GetUIString("UI_QuestionMask") + "," + API.Text.GetUIString("UI_QuestionMask");
                }
                else
                {
                    mTextStartPosRetreat.text = "" + minimapPos.x + "," + minimapPos.y;
                }
            }

            // The destination is always converted, even when it is (0,0). Its visibility drives
            // the button, the end text and the shown player name.
            IntVector2 minimapEndPos = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.DataCoordToMiniMap((int)data.verEndPos.x, (int)data.verEndPos.y);

            bool invisibleState = service != null && service.InvisiblePosInfo(minimapEndPos.x, minimapEndPos.y);
            // This first pass shows the button only for armies that are not the player's own and
            // whose destination is visible. Own armies get their visibility reset just below, and
            // auto states can hide it again.
            mBtnRetreat.gameObject.SetActive(!invisibleState && data.relation != GameLogic.ServerData.MarchInfo.Relation.REL_TYPE_MINE);
            if (service != null && invisibleState)
            {
                mTextEndPosRetreat.text = "" + API.Text.GetUIString("UI_QuestionMask") + "," + API.Text.GetUIString("UI_QuestionMask");
            }
            else
            {
                mTextEndPosRetreat.text = "" + minimapEndPos.x + "," + minimapEndPos.y;
            }
            // The status key is built from the state's integer value; a state of 3 reads
            // "ArmyDynamicStatus3".
            mTextStateRetreat.text = API.Text.GetUIString("ArmyDynamicStatus" + (int)data.GetArmyInfoState());
            if ((int)data.relation == (int)GameLogic.ServerData.MarchInfo.Relation.REL_TYPE_MINE)
            {
                if (data.nState == GameLogic.ServerData.ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_RETURN)
                {
                    mTextRetreat.text = API.Text.GetUIString("MainPanel_ReturnIng");
                    mRetreatKind = RetreatKind.MainPanel_ReturnIng;
                    mBtnRetreat.gameObject.SetActive(true);
                }
                else
                {
                    mTextRetreat.text = API.Text.GetUIString("MainPanel_Return");
                    mRetreatKind = RetreatKind.MainPanel_Return;
                    // A non-returning own army shows the Return button only when nCanWithdraw is
                    // 0. A value of 2, for example, hides it.
                    if (data.nCanWithdraw == 0)
                    {
                        mBtnRetreat.gameObject.SetActive(true);
                    }
                    else
                    {
                        mBtnRetreat.gameObject.SetActive(false);
                    }
                }

                // Only own armies show the real soldier count, name and picture.
                mTextHPRetreat.text = API.Text.GetUIString("UIChooseArmy7", data.nSoldierCount);
                mTextName.text = data.strName;
                mImageRetreat.SetTexture(data.strPic, null);
                mImageRetreat.color = Color.white;
            }
            else if (data.relation == GameLogic.ServerData.MarchInfo.Relation.REL_TYPE_ENEMY ||
                     data.relation == GameLogic.ServerData.MarchInfo.Relation.REL_TYPE_ALERT_ENEMY)
            {
                mTextRetreat.text = API.Text.GetUIString("MainPanel_Look");
                mRetreatKind = RetreatKind.MainPanel_Look;
                //进攻部队的总兵力 如果条件允许风险最好不要传过来
                mTextHPRetreat.text = API.Text.GetUIString("UIChooseArmy7", "???");
                mTextName.text =  invisibleState ? API.Text.GetUIString("UI_QuestionMask") : data.playerName;
                mImageRetreat.SetTexture("default", null); ;
                mImageRetreat.color = Color.red;
            }
            else
            {
                mTextRetreat.text = API.Text.GetUIString("MainPanel_Look");
                mRetreatKind = RetreatKind.MainPanel_Look;
                //进攻部队的总兵力 如果条件允许风险最好不要传过来
                mTextHPRetreat.text = API.Text.GetUIString("UIChooseArmy7", "???");
                mTextName.text = invisibleState ? API.Text.GetUIString("UI_QuestionMask") : data.playerName;
                mImageRetreat.SetTexture(data.strPic, null); ;
                mImageRetreat.color = Color.white;
            }
            // Auto-state widgets start hidden on every SetData, so a reused cell does not keep the
            // previous army's state.
            if (mBtnCancelAuto != null)
            {
                mBtnCancelAuto.gameObject.SetActive(false);
            }
            if (mAutoStateGo != null)
            {
                mAutoStateGo.gameObject.SetActive(false);
            }
            if(data != null)
            {
                Service.ArmyInfoService service1 = API.DataService.Get<Service.ArmyInfoService>();
                if(service1 != null)
                {
                    Civilization.GameLogic.ServerData.ArmyInfo armyInfo = service1.GetArmyInfoByUID(data.strArmyUID);
                    if(armyInfo != null)
                    {
                        // Defend, sweep and fight auto states show the matching label and the
                        // cancel button, and hide the main button. This overrides every visibility
                        // choice made above.
                        switch(service1.GetArmyAutoState(data.strArmyUID))
                        {
                            case GameLogic.ServerData.AutoArmyState.AS_DEFEND:
                                {
                                    mAutoStateTxt.text = API.Text.GetUIString("UIRedeploy59");
                                    mAutoStateGo.gameObject.SetActive(true);
                                    if (mBtnCancelAuto != null) mBtnCancelAuto.gameObject.SetActive(true);
                                    mBtnRetreat.gameObject.SetActive(false);
                                };break;
                            case GameLogic.ServerData.AutoArmyState.AS_SWEEP:
                                {
                                    mAutoStateTxt.text = API.Text.GetUIString("UI_AutoSaoDang");
                                    mAutoStateGo.gameObject.SetActive(true);
                                    if (mBtnCancelAuto != null) mBtnCancelAuto.gameObject.SetActive(true);
                                    mBtnRetreat.gameObject.SetActive(false);
                                };break;
                            case GameLogic.ServerData.AutoArmyState.AS_FIGHT:
                                {
                                    mAutoStateTxt.text = API.Text.GetUIString("UI_AutoExpedition");
                                    mAutoStateGo.gameObject.SetActive(true);
                                    if (mBtnCancelAuto != null) mBtnCancelAuto.gameObject.SetActive(true);
                                    mBtnRetreat.gameObject.SetActive(false);
                                };break;
                            // Any other auto state hides the auto widgets but leaves the main
                            // button as set earlier.
                            default:
                                {
                                    mAutoStateGo.gameObject.SetActive(false);
                                    if (mBtnCancelAuto != null) mBtnCancelAuto.gameObject.SetActive(false);
                                };break;
                        }
                    }
                }
            }
        }
    }
};

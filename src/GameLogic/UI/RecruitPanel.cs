/*
 * Drives the recruit panel, which shares an army's leftover reserve soldiers and carried resources
 * among the generals placed in up to five recruit slots. ShowRecruitInfo stores the original
 * holdings in the mTemp fields and the reserve caps, then gives each general as many soldiers as
 * it can. UpdateRes sums the slots' costs, subtracts them from the originals and pushes the
 * remainders back to every slot. Count edits in a slot come back as bubble events and rerun the
 * totals. OnShow sets the title and the contribution flag, and confirming packs the per-general
 * counts into a RecruitSoldier event.
 */
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 征募明细面板
    /// </summary>
    public class RecruitPanel : IPanel
    {
        /// <summary>
        /// Event id that OnSureRecruit dispatches with the packed recruit request.
        /// </summary>
        public const int RecruitSoldier = 10001;
        // 一键征募按钮
        private Button mUseAll = null;
        // 征募按钮
        private Button mbtnSureRecruit = null;
        // 关闭按钮
        private Button mbtnCloseRecruit = null;
        // 城池id
        private string strCityId;
        // 武将军队id
        private string strArmyId;

        // 粮
        private long mCrop;
        // 带回来的粮数，用于做扣除标识
        private long mTempCrop = 0;
        // 木
        private long mWood;
        // 带回来的木数
        private long mTempWood = 0;
        // 铁
        private long mMetal;
        // 带回来的铁数
        private long mTempMetal = 0;
        // 石
        private long mStone;
        // 带回来的石数
        private long mTempStone = 0;
        // 功勋
        private long mContribute;
        // 带回来的功勋
        private long mTempContribute = 0;
        public RecruitPanel()
            : base("RecruitPanel", true)
        {

        }

        /// <summary>
        /// Raised by every reserve setter with the soldier type and its new remaining count.
        /// ShowRecruitInfo subscribes each filled slot's OnRedifChang so the slots can follow how
        /// many soldiers of each type are still free.
        /// </summary>
        private System.Action<RedifType, long> OnRedifChange;

        // 剩余士兵数量
        private long RedifInfantry = 0;
        /// <summary>
        /// Backing value for remaining infantry. SetCost writes it directly to reset it, so that
        /// reset updates no label and sends no notification.
        /// </summary>
        private long _mRedifInfantry;
        /// <summary>
        /// Remaining infantry after the current plan. RedifInfantry is the cap and must be set
        /// first, because the setter clamps into 0..cap: with a cap of 100, assigning -5 stores 0
        /// and assigning 120 stores 100.
        /// </summary>
        private long mRedifInfantry
        {
            get { return _mRedifInfantry; }
            set
            {
                if (value < 0)
                {
                    _mRedifInfantry = 0;
                }
                else if (value > RedifInfantry)
                {
                    _mRedifInfantry = RedifInfantry;
                }
                else
                {
                    _mRedifInfantry = value;
                }

                // The label turns red at zero, and it is only written once OnStart has bound it.
                if (mRedifInfantryTex != null)
                {
                    if (_mRedifInfantry <= 0)
                    {
                        mRedifInfantryTex.text = API.StringHelper.SetColor(API.Text.GetUIString("UIRedifNum0", _mRedifInfantry),"FF0000");
                    }
                    else
                    {
                        mRedifInfantryTex.text = API.Text.GetUIString("UIRedifNum0", _mRedifInfantry);
					}
                }

                // Subscribed slots receive the clamped value, not the value that was assigned.
                if (OnRedifChange != null)
                {
                    OnRedifChange(RedifType.RedifInfantry, _mRedifInfantry); // 这里更新可以补充的数量
                }
            }
        }
        private long RedifArcher = 0;
        private long _mRedifArcher;
        /// <summary>
        /// Remaining archers, clamped into 0..RedifArcher like infantry; it writes the UIRedifNum2
        /// label and notifies with RedifArcher.
        /// </summary>
        private long mRedifArcher
        {
            get { return _mRedifArcher; }
            set
            {
                if (value < 0)
                {
                    _mRedifArcher = 0;
                }
                else if (value > RedifArcher)
                {
                    _mRedifArcher = RedifArcher;
                }
                else
                {
                    _mRedifArcher = value;
                }

                if (mRedifArcherTex != null)
                {
                    if (_mRedifArcher <= 0)
                    {
                        mRedifArcherTex.text = API.StringHelper.SetColor(API.Text.GetUIString("UIRedifNum2", _mRedifArcher), "FF0000");
                    }
                    else
                    {
                        mRedifArcherTex.text = API.Text.GetUIString("UIRedifNum2", _mRedifArcher);
                    }
                }

                if (OnRedifChange != null)
                {
                    OnRedifChange(RedifType.RedifArcher, _mRedifArcher);
                }
            }
        }
        private long RedifCavalry = 0;
        private long _mRedifCavalry;
        /// <summary>
        /// Remaining cavalry, clamped into 0..RedifCavalry; it writes the UIRedifNum1 label and
        /// notifies with RedifCavalry.
        /// </summary>
        private long mRedifCavalry
        {
            get { return _mRedifCavalry; }
            set
            {
                if (value < 0)
                {
                    _mRedifCavalry = 0;
                }
                else if (value > RedifCavalry)
                {
                    _mRedifCavalry = RedifCavalry;
                }
                else
                {
                    _mRedifCavalry = value;
                }

                if (mRedifCavalryTex != null)
                {
                    if (_mRedifCavalry <= 0)
                    {
                        mRedifCavalryTex.text = API.StringHelper.SetColor(API.Text.GetUIString("UIRedifNum1", _mRedifCavalry), "FF0000");
                    }
                    else
                    {
                        mRedifCavalryTex.text = API.Text.GetUIString("UIRedifNum1", _mRedifCavalry);
                    }
                }

                if (OnRedifChange != null)
                {
                    OnRedifChange(RedifType.RedifCavalry, _mRedifCavalry);
                }
            }
        }

        // 武将列表
        private List<General> mGeneralList = null;

        // 粮
        private CText mCropTex = null;

        // 木材
        private CText mWoodTex = null;

        // 铁
        private CText mMetalTex = null;

        // 石
        private CText mStoneTex = null;

        // 功勋
        private CText mContributeTex = null;

        // 剩余士兵
        private CText mRedifInfantryTex = null;

        // 剩余骑兵
        private CText mRedifCavalryTex = null;

        // 剩余弓兵
        private CText mRedifArcherTex = null;

        // 粮icon
        private CImage mCropImage = null;

        // 木材icon
        private CImage mWoodImage = null;

        // 铁icon
        private CImage mMetalImage = null;

        // 石icon
        private CImage mStoneImage = null;
        // 标题
        private CText mTtile;

        // 征募武将列表
        private List<RecruitItem> mRecruitItemList = new List<RecruitItem>();

        // 军情是否为城防
        private bool bFlag;
        /// <summary>
        /// Binds buttons, recruit slots, cost labels and icons; it must run before OnShow and
        /// ShowRecruitInfo, which write into these references.
        /// </summary>
        public override void OnStart()
        {
            mUseAll = GetChild<Button>("UI/btnRedif");
            mUseAll.onClick.AddListener(OnUseAll);
            mbtnSureRecruit = GetChild<Button>("UI/btnSureRecruit");
            mbtnSureRecruit.onClick.AddListener(OnSureRecruit);
            // Stays disabled until ShowRecruitInfo receives a non-empty general list.
            mbtnSureRecruit.enabled = false;

            mbtnCloseRecruit = GetChild<Button>("UI/Close");
            mbtnCloseRecruit.onClick.AddListener(OnCloseRecruit);

            mRecruitItemList.Clear();
            GameObject go = null;
            RecruitItem mainItem = null;
            // Slots come from the children UI/Item1 to UI/Item5. A missing child is skipped, and
            // then a later slot's list position differs from the index passed to its constructor.
            for (int i = 1; i < 6; i++)
            {
                go = GetChild(API.StringHelper.StringBuilder("UI/Item", i));

                if (go != null)
                {
                    mainItem = new RecruitItem(go, i - 1);
                    mainItem.OnStart();
                    // Each slot reports count edits through OnRecruitCountChange, and
                    // OnCountChange turns them into new totals.
                    mainItem.AddEventListener(RecruitItem.OnRecruitCountChange, OnCountChange);
                    mRecruitItemList.Add(mainItem);
                }
            }

            mCropTex = GetChild<CText>("UI/Consume/liang/Num");
            mWoodTex = GetChild<CText>("UI/Consume/mu/Num");
            mMetalTex = GetChild<CText>("UI/Consume/tie/Num");
            mStoneTex = GetChild<CText>("UI/Consume/specail/Num");
            mContributeTex = GetChild<CText>("UI/Consume/contribute/Num");

            // Reserve labels: Text1 is infantry, Text2 cavalry and Text3 archers; the reserve
            // setters write them once they are bound.
            mRedifInfantryTex = GetChild<CText>("UI/RedifCountText1");
            mRedifCavalryTex = GetChild<CText>("UI/RedifCountText2");
            mRedifArcherTex = GetChild<CText>("UI/RedifCountText3");

            mCropImage = GetChild<CImage>("UI/Consume/liang/Icon");
            mWoodImage = GetChild<CImage>("UI/Consume/mu/Icon");
            mMetalImage = GetChild<CImage>("UI/Consume/tie/Icon");
            mStoneImage = GetChild<CImage>("UI/Consume/specail/Icon");

            mTtile = GetChild<CText>("UI/txt (1)");
        }

        /// <summary>
        /// 全部征募按钮
        /// </summary>
        private void OnUseAll()
        {
            // Does nothing until ShowRecruitInfo has supplied generals.
            if (mGeneralList == null || mGeneralList.Count == 0)
            {
                return;
            }
            // 初始化消耗
            mCrop = mTempCrop;
            mWood = mTempWood;
            mMetal = mTempMetal;
            mStone = mTempStone;
            mContribute = mTempContribute;
            // Restores resources and reserves to the original holdings so the fill starts from
            // scratch; the setters also refresh the labels and notify subscribed slots.
            mRedifInfantry = this.RedifInfantry;
            mRedifArcher = this.RedifArcher;
            mRedifCavalry = this.RedifCavalry;

            // Every slot's RestData runs before the refill, including slots that get no general in
            // this pass.
            if (mRecruitItemList != null)
            {
                RecruitItem item = null;
                for (int i = 0; i < mRecruitItemList.Count; i++)
                {
                    item = mRecruitItemList[i];
                    if (item != null)
                    {
                        item.RestData();
                    }
                }
            }

            General general = null;
            int index = 0;
            for (int i = 0; i < mGeneralList.Count; i++)
            {
                general = mGeneralList[i];
                if (general != null)
                {
                    index = 0;
                    // The first general always takes slot 0, and every other general takes slot
                    // nArmyIndex - 1; an index outside the list is skipped. For example, a second
                    // general with nArmyIndex 3 goes to slot 2.
                    if (i != 0)
                    {
                        index = general.nArmyIndex - 1;
                    }

                    if (mRecruitItemList != null && index > -1 && index < mRecruitItemList.Count)
                    {
                        VarStore v = VarStore.CreateVarStore();
                        v.AddInt(general.nArmyIndex);
                        v.AddObject(general);
                        mRecruitItemList[index].OnShow(v);
                        // ShowGeneral receives the remaining reserve for this general's soldier
                        // type and the remaining resources, and returns how many it placed.
                        // SetCount then takes that number from the reserve and UpdateRes
                        // recomputes the remaining resources, so each later general sees less. No
                        // OnRedifChange subscription is added here.
                        int count = mRecruitItemList[index].ShowGeneral(GetRedifCount(general.nSoldier + 1), mCrop, mWood, mMetal, mStone, mContribute);
                        SetCount(general.nSoldier + 1, count);
                        UpdateRes();
                    }
                   
                }
            }
        }

        // 单个武将征募数量发生改变
        private void OnCountChange(BubbleEventBase bEvent)
        {
            BubbleEvent tempEvent = bEvent  as BubbleEvent;
            if (tempEvent != null)
            {
                // The payload order is slot index, soldier type, type level and reserve count; an
                // empty payload is ignored.
                if (tempEvent.data != null && tempEvent.data.GetCount() > 0)
                {
                    tempEvent.data.Position = 0;
                    int index = tempEvent.data.GetInt();
                    int soldierType = tempEvent.data.GetInt();
                    int typeLv = tempEvent.data.GetInt();
                    int redifCount = tempEvent.data.GetInt();
                    SetCost(index, soldierType, typeLv, redifCount);
                }
            }
        }

        private void SetCost(int Index, int Type, int TypeLv, int RedifCount)
        {
            if (mRecruitItemList == null || mRecruitItemList.Count == 0)
            {
                return;
            }

            // Reserves are reset to their caps through the backing fields, so no label update or
            // notification fires for this reset.
            this._mRedifInfantry = this.RedifInfantry;
            this._mRedifArcher = this.RedifArcher;
            this._mRedifCavalry = this.RedifCavalry;
            RecruitItem item = null;
            long crop = 0;
            long wood = 0;
            long metal = 0;
            long stone = 0;
            long Contribute = 0;
            int recruitCount = 0;
            for (int i = 0; i < mRecruitItemList.Count; i++)
            {
                item = mRecruitItemList[i];
                if (item != null)
                {
                    // Costs are summed over every non-null slot, shown or not. The recruit count
                    // sums only the slots whose soldier type equals Type.
                    item.GetCost(ref crop, ref wood, ref metal, ref stone,ref Contribute);
                    if (item.GetSoldierType() == Type)
                    {
                        recruitCount += item.CurrentRecruitCtn;
                    }
                }
            }
            // Type is 0-based here, while SetCount uses 1 for infantry, 2 for cavalry and 3 for
            // archers. For example, an infantry cap of 100 with slots holding 30 and 20 leaves 50.
            SetCount(Type + 1, recruitCount);
            SetText(mCropTex, crop, mTempCrop);
            SetText(mWoodTex, wood, mTempWood);
            SetText(mMetalTex, metal, mTempMetal);
            SetText(mStoneTex, stone, mTempStone);
            SetText(mContributeTex, Contribute, mTempContribute);
            mCrop = mTempCrop - crop;
            mWood = mTempWood - wood;
            mMetal = mTempMetal - metal;
            mStone = mTempStone - stone;
            mContribute = mTempContribute - Contribute;
            // UpdateRes repeats the totals using only shown slots and passes the remainders to
            // every slot.
            UpdateRes();
        }

        /// <summary>
        /// Renders "need/have" with both amounts formatted by CurrencyToString. The text is red
        /// when need exceeds have or have is zero, so 0/0 is red and 300/1000 is white.
        /// </summary>
        private void SetText(CText mText, long NeedCost, long HasRes)
        {
            if (mText == null)
            {
                return;
            }
            mText.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(NeedCost,false), "/", API.Tools.CurrencyToString(HasRes,false));
            if (NeedCost > HasRes || HasRes == 0)
            {
                mText.color = AllocHelper.CreateColor(1f, 0f, 0f, 1f); //显示红色字体
            }
            else
            {
                mText.color = AllocHelper.CreateColor(1f, 1f, 1f, 1f); //字体显示正常白色
            }
        }
        /// <summary>
        /// 征募关闭按钮
        /// </summary>
        private void OnCloseRecruit()
        {
            API.UIService.Close<RecruitPanelService>();
        }

        /// <summary>
        /// Reads the city id, then the army id, sets the four resource icons by ids 1 to 4, and
        /// picks the title from the army's position.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            varStore.Position = 0;
            strCityId = varStore.GetString();                                   // 城池索引
            strArmyId = varStore.GetString();                                   // 武将军队索引
            ResourcesIconSerializer mIconSerializer = API.Serial.GetSerializer<ResourcesIconSerializer>();
            if (mIconSerializer != null)
            {
                mCropImage.ChangeSprite(mIconSerializer.GetResSpriteName(1));
                mWoodImage.ChangeSprite(mIconSerializer.GetResSpriteName(2));
                mMetalImage.ChangeSprite(mIconSerializer.GetResSpriteName(3));
                mStoneImage.ChangeSprite(mIconSerializer.GetResSpriteName(4));
            }
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                // The title is set only when ArmyInfoService is running and finds the army id; a
                // position with no matching case leaves the title unchanged.
                ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(strArmyId);
                if (armyInfo != null)
                {
                    switch (armyInfo.ArmyPos)
                    {
                        case ARMY_POS.CITY_PRESIDENT:    // 城池主将征兵
                            CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
                            if (cityInfoService != null)
                            {
                                // A main city and a subordinate city use different title strings;
                                // nothing is set if the service or the city is missing.
                                City city = cityInfoService.GetCityByUID(strCityId);
                                if (city != null)
                            {
                                    if (city.nMainCity)
                                    {
                                        mTtile.text = API.Text.GetUIString("UIRecruitCityMain", armyInfo.strPosCityName);
                                    }
                                    else
                                    {
                                        mTtile.text = API.Text.GetUIString("UIRecruitCitySub", armyInfo.strPosCityName);
                                    }
                                }
                            }
                            break;
                        case ARMY_POS.GUILD_BARRACKS:   // 兵营征兵
                            mTtile.text = API.Text.GetUIString("UIRecruitBuild",armyInfo.strPosCityName, "UIRedeploy34");
                            break;
                        case ARMY_POS.GUILD_FORT:
                            mTtile.text = API.Text.GetUIString("UIRecruitBuild", armyInfo.strPosCityName, "GuildBuilding_121");
                            // Only this position shows the contribution row and sets bFlag, which
                            // makes bLessRes check contribution. bFlag is cleared only in
                            // OnDestroy.
                            mContributeTex.transform.parent.gameObject.SetActive(true);
                            bFlag = true;
                            break;
                    }
                }
            }
            // The base OnShow receives null, not the store read here.
            base.OnShow(null);
        }

        /// <summary>
        /// The store holds crop, wood, metal and stone as 64-bit values, contribution as a 32-bit
        /// int, and then the infantry, archer and cavalry caps.
        /// </summary>
        public void ShowRecruitInfo(VarStore varStore, List<General> generalList)
        {
            varStore.Position = 0;
            mCrop = varStore.GetInt64();                                    // 带回来的粮
            mWood = varStore.GetInt64();                                    // 带回来的木
            mMetal = varStore.GetInt64();                                   // 带回来的铁
            mStone = varStore.GetInt64();                                   // 带回来的石
            mContribute = varStore.GetInt();                                // 带回来的功勋
            // The caps are read before the setters below run, because each setter clamps to its
            // cap.
            RedifInfantry = varStore.GetInt64();                            // 剩余士兵数量
            RedifArcher = varStore.GetInt64();                              // 剩余弓兵数量
            RedifCavalry = varStore.GetInt64();                             // 剩余骑兵数量
            // 初始化剩余征募量
            mRedifInfantry = this.RedifInfantry;
            mRedifArcher = this.RedifArcher;
            mRedifCavalry = this.RedifCavalry;
            // 初始化原始资源
            mTempCrop = mCrop;
            // The mTemp fields keep the original holdings, while mCrop and its siblings become the
            // remainder after each UpdateRes.
            mTempWood = mWood;
            mTempMetal = mMetal;
            mTempStone = mStone;
            mTempContribute = mContribute;
            // The list is kept so OnUseAll can repeat this layout. A null or empty list returns
            // early and leaves the confirm button disabled.
            mGeneralList = generalList;
            if (generalList == null || generalList.Count == 0)
            {
                return;
            }

            General general = null;
            int index = 0;
            for (int i = 0; i < generalList.Count; i++)
            {
                general = generalList[i];
                if (general != null)
                {
                    index = 0;
                    if (i != 0)
                    {
                        index = general.nArmyIndex - 1;
                    }

                    if (mRecruitItemList != null && index > -1 && index < mRecruitItemList.Count)
                    {
                        VarStore v = VarStore.CreateVarStore();
                        v.AddInt(general.nArmyIndex);
                        v.AddObject(general);
                        RecruitItem mainItem = mRecruitItemList[index];
                        if (mainItem != null)
                        {
                            mainItem.RestData();
                            mainItem.OnShow(v);
                            // A handler is added on every call, and OnDestroy is the only place
                            // that clears OnRedifChange.
                            OnRedifChange += mainItem.OnRedifChang;
                            // The slot places up to the remaining reserve of its type within the
                            // remaining resources, the reserve is reduced by that count, and the
                            // totals are recomputed before the next general.
                            int count = mainItem.ShowGeneral(GetRedifCount(general.nSoldier + 1), mCrop, mWood, mMetal, mStone, mContribute);
                            SetCount(general.nSoldier + 1, count);
                            UpdateRes();
                        }
                    }
                }
            }

            // Enabled whenever generalList has entries, even if none of them was placed in a slot.
            mbtnSureRecruit.enabled = true;
        }

        /// <summary>
        /// Maps 1 to infantry, 2 to cavalry and 3 to archers, with callers passing nSoldier + 1;
        /// any other value gives 0. The long reserve is cast to int.
        /// </summary>
        private int GetRedifCount(int type)
        {
            switch (type)
            {
                case 1:
                    return (int)mRedifInfantry;
                case 3:
                    return (int)mRedifArcher;
                case 2:
                    return (int)mRedifCavalry;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Subtracts through the setters, so the result is clamped at 0 and the labels and slots
        /// update; an unknown type does nothing. For example, remaining infantry 70 with Count 30
        /// gives 40.
        /// </summary>
        private void SetCount(int type, int Count)
        {
            switch (type)
            {
                case 1:
                    mRedifInfantry -= Count;
                    break;
                case 3:
                    mRedifArcher -= Count;
                    break;
                case 2:
                    mRedifCavalry -= Count;
                    break;
            }
        }
        /// <summary>
        /// 消耗刷新
        /// </summary>
        private void UpdateRes()
        {
            // Only shown slots add cost. For example, an original crop of 1000 with shown slots
            // costing 300 and 200 displays 500/1000 and leaves mCrop at 500.
            RecruitItem item = null;
            long crop = 0;
            long wood = 0;
            long metal = 0;
            long stone = 0;
            long Contribute = 0;
            for (int i = 0; i < mRecruitItemList.Count; i++)
            {
                item = mRecruitItemList[i];
                if (item != null && item.IsShow)
                {
                    item.GetCost(ref crop, ref wood, ref metal, ref stone, ref Contribute);
                }
            }

            SetText(mCropTex, crop, mTempCrop);
            SetText(mWoodTex, wood, mTempWood);
            SetText(mMetalTex, metal, mTempMetal);
            SetText(mStoneTex, stone, mTempStone);
            SetText(mContributeTex, Contribute, mTempContribute);
            mCrop = mTempCrop - crop;
            mWood = mTempWood - wood;
            mMetal = mTempMetal - metal;
            mStone = mTempStone - stone;
            mContribute = mTempContribute - Contribute;
            RecruitItem mainItem = null;
            // Every slot receives the remainders, whether it is shown or not.
            for (int i = 0; i < mRecruitItemList.Count; i++)
            {
                mainItem = mRecruitItemList[i];
                if (mainItem != null)
                {
                    mainItem.UpdateRes(mCrop, mWood, mMetal, mStone, mContribute);
                }
            }
        }

        #region 征募命令

        /// <summary>
        /// 判断资源是否充足
        /// </summary>
        bool bLessRes()
        {
            // Returns true when the resources suffice, and false at the first shortage found. The
            // checks run in the order crop, wood, metal, stone, then contribution only when bFlag
            // is set, and each shortage shows its own message.
            RecruitItem item = null;
            long crop = 0;
            long wood = 0;
            long metal = 0;
            long stone = 0;
            long Contribute = 0;
            for (int i = 0; i < mRecruitItemList.Count; i++)
            {
                item = mRecruitItemList[i];
                if (item != null && item.IsShow)
                {
                    item.GetCost(ref crop, ref wood, ref metal, ref stone, ref Contribute);
                }
            }
            // Compared against the original holdings, not against the remainders.
            if (crop > mTempCrop)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitPanel002"), SystemType.Text, false);
                return false;
            }

            if (wood > mTempWood)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitPanel003"), SystemType.Text, false);
                return false;
            }

            if (metal > mTempMetal)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitPanel004"), SystemType.Text, false);
                return false;
            }

            if (stone > mTempStone)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitPanel005"), SystemType.Text, false);
                return false;
            }
            if (bFlag && Contribute > mTempContribute)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitPanel006"), SystemType.Text, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 确认征募
        /// </summary>
        private void OnSureRecruit()
        {
            //判断是否资源不足
            bool bLess = bLessRes();
            // Packet layout: the bool from bLessRes, then, only when resources suffice, int 4, the
            // army id, an int 0, and a general uid plus count pair for each slot with a positive
            // count.
            VarStore v = VarStore.CreateVarStore();
            v.AddBool(bLess);
            int iCount = 0;
            if (bLess)
            {
                v.AddInt(4);                                                    // 武将象限
                // 投递武将
                v.AddString(strArmyId);
                int SoldierCount = 0;
                v.AddInt(SoldierCount);
                RecruitItem item = null;
                for (int i = 0; i < mRecruitItemList.Count; i++)
                {
                    item = mRecruitItemList[i];
                    if (item != null)
                    {
                        // Slots with nothing to recruit add no pair and are counted here.
                        if (item.CurrentRecruitCtn <= 0)
                        {
                            iCount++;
                            continue;
                        }
                        v.AddString(item.mGeneral.strUID);
                        v.AddInt(item.CurrentRecruitCtn);
                    }
                }
            }
            // The event is sent unless every slot was counted as empty; when all counts are zero,
            // the UIRecruitPanel001 message shows instead. When resources fall short, no slot is
            // counted, so the event carries only the false flag.
            if (iCount != mRecruitItemList.Count)
            {
                DispatchEvent(new BubbleEvent(RecruitSoldier, v));
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruitPanel001"), SystemType.Text, false);
            }
        }
        #endregion
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the button and slot listeners, destroys every slot, clears OnRedifChange and the
        /// reference fields, and resets bFlag before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mUseAll != null)
            {
                mUseAll.onClick.RemoveListener(OnUseAll);
                mUseAll = null;
            }
            if (mbtnSureRecruit != null)
            {
                mbtnSureRecruit.onClick.RemoveListener(OnSureRecruit);
                mbtnSureRecruit = null;
            }
            if (mbtnCloseRecruit != null)
            {
                mbtnCloseRecruit.onClick.RemoveListener(OnCloseRecruit);
                mbtnCloseRecruit = null;
            }

            if (mRecruitItemList != null)
            {
                RecruitItem item = null;
                for (int i = 0; i < mRecruitItemList.Count; i++)
                {
                    item = mRecruitItemList[i];
                    if (item != null)
                    {
                        item.RemoveEventListener(RecruitItem.OnRecruitCountChange, OnCountChange);
                        item.OnDestroy();
                    }
                }
                mRecruitItemList.Clear();
            }

            OnRedifChange = null;
            mCropTex = null;
            mWoodTex = null;
            mMetalTex = null;
            mStoneTex = null;
            mContributeTex = null;
            mCropImage = null;
            mWoodImage = null;
            mMetalImage = null;
            mStoneImage = null;
            bFlag = false;
            base.OnDestroy();
        }

    }

}

/*
 * Places UI head tags over scene objects and floats number texts above them. There are two kinds
 * of tag, build heads and character heads, and both are taken from named global pools and pushed
 * back there when removed or when the panel is destroyed. Tags are stored in a two-level
 * dictionary, first by unit type and then by build id or NPC id. Each Add method either creates a
 * tag or refreshes the existing one through OnShow, using a VarStore laid out in the same order as
 * the matching creator. Clicks on tags come back through callbacks that play a button sound and
 * dispatch BubbleEvents carrying ids in a fixed order. FlowText shows nothing until OnStart has
 * fetched the text template, the pool root and the shared text settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Helpers;

using Civilization.Core.Interface;
using Civilization.Logic.InnerCity;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Event;

using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// The int constants below are also the BubbleEvent ids that the click handlers dispatch, and
	/// OnRegionItemClick is the id under which a floating text's finish is listened for.
	/// </summary>
	public class HeadInfoPanel : IPanel
	{
		/// <summary>
		/// 占据区域消息
		/// </summary>
		public const int OnRegionItemClick = 10001;
		/// <summary>
		/// 任务NPC点击响应
		/// </summary>
		public const int OnTaskNpcClick = 10002;
		/// <summary>
		/// 点击加速
		/// </summary>
		public const int OnClickSpeedUp = 10003;
		/// <summary>
		/// 点击头像
		/// </summary>
		public const int OnClickCharacterHead = 10004;

		/// <summary>
		/// The panel's events as its service listens for them: the common close and show ids,
		/// the free speed-up (1001) and the events above.
		/// </summary>
		public enum HeadInfoEvent
		{
			Quit = 99001,
			OnPanelShow = 98004,
			/// <summary>
			/// OnClickHeadFreeSpeedUp dispatches this member with the build type first and the
			/// block id second.
			/// </summary>
			ClickFreeSpeedUp = 1001,
			/// <summary>
			/// These four members take their values from the constants above, so a listener can
			/// match either the enum member or the int constant for the same event.
			/// </summary>
			RegionClick = OnRegionItemClick,
			TaskNpcClick = OnTaskNpcClick,
			OnClickSpeedUp = HeadInfoPanel.OnClickSpeedUp,
			OnClickCharacter = OnClickCharacterHead,
		}

		/// <summary>
		/// Parent of every head tag taken from a pool; CreatBaseItem reparents each pooled object
		/// under it.
		/// </summary>
		private GameObject mRoot;
        /// <summary>
        /// Parent of idle floating texts; OnFlowTexFinish moves finished texts back under it.
        /// </summary>
        private GameObject mEffectPoolRoot;
        /// <summary>
        /// Template cloned by CreatNumText; if it was not found in OnStart, no floating text can be
        /// made.
        /// </summary>
        private NumText mTempText;
        /// <summary>
        /// Settings shared by every FlowNumText this panel creates, built once in OnStart from
        /// config or defaults.
        /// </summary>
        private FlowNumTextData numTextData;
        /// <summary>
        /// Heads by unit type, then by build id for Build or by NPC id for Character. An inner
        /// dictionary is added only together with its first item, but RemoveHeadInfo can later
        /// leave it empty.
        /// </summary>
        private DictionaryEx<BuildUintType, DictionaryEx<int, BaseHeadItem>> mHeadItemDic = AllocHelper.CreateDictionaryEx<BuildUintType, DictionaryEx<int, BaseHeadItem>>();
        /// <summary>
        /// Idle texts: GetNumText reuses them from the front and OnFlowTexFinish appends returned
        /// ones.
        /// </summary>
        private List<FlowNumText> EffectPools = new List<FlowNumText>();
        /// <summary>
        /// Every text handed out by FlowText is appended here, and OnDestroy destroys whatever this
        /// list holds.
        /// </summary>
        private List<FlowNumText> UseEffectPools = new List<FlowNumText>();

        public HeadInfoPanel() : base("HeadInfoPanel")
		{
			OnImmediatelyDestroy = false;
		}

		/// <summary>
		/// Fetches the children, clears any leftover "UpdateHeadPosition" timer and builds
		/// numTextData, all before the base start runs.
		/// </summary>
		public override void OnStart()
		{
			mRoot = GetChild("Root");
            mEffectPoolRoot = GetChild("FlyEffectPool");
            mTempText = GetChild<NumText>("FlyEffectPool/NumText");
            // The timer is found by name in the shared Helper.Timer; one still registered under
            // that name is destroyed here, and again in OnDestroy.
            if (Helper.Timer.IsHaveTimer("UpdateHeadPosition"))
            {
                Helper.Timer.DestroyTimer("UpdateHeadPosition");
            }
            // The config string must split on commas into exactly five fields: mid-point rate,
            // random radius, picture name and two flags. For example "0.5,1.2,pic,true,false"
            // gives rate 0.5, radius 1.2 and the picture "pic". Any other field count, or an empty
            // string, falls back to the default settings below.
            var mResStr = API.Text.GetGameConfigString("RedifSoldierEffect");
            if (!string.IsNullOrEmpty(mResStr))
            {
                var resArr = API.StringHelper.Split(mResStr, ',');
                if (resArr.Length == 5)
                {
                    float midPointRate = API.StringHelper.FloatParse(resArr[0]);
                    float randomRadius = API.StringHelper.FloatParse(resArr[1]);
                    string mPicName = resArr[2];
                    bool mStopProcessVisible = API.StringHelper.BoolParse(resArr[3]);
                    bool mShowHp = API.StringHelper.BoolParse(resArr[4]);
                    numTextData = new FlowNumTextData(midPointRate, randomRadius, mPicName, mStopProcessVisible, mShowHp);
                }
            }
            // Reached with a null value when the config is missing or malformed, so numTextData is
            // never null after OnStart.
            if (numTextData == null)
            {
                numTextData = new FlowNumTextData();
            }
            // The base start runs last, once the children and the text settings are ready.
            base.OnStart();
		}


        /// <summary>
        /// 获取一个动态文本
        /// </summary>
        private FlowNumText GetNumText()
        {
            // Takes the oldest idle text at index 0, so texts are reused in the order they came
            // back. An empty list falls through to a new clone.
            if(EffectPools != null && EffectPools.Count > 0)
            {
                var mText = EffectPools[0];
                EffectPools.RemoveAt(0);
                return mText;
            }
            return CreatNumText();
        }


        /// <summary>
        /// 创建一个动态文本
        /// </summary>
        private FlowNumText CreatNumText()
        {
            // Returns null when the template or the pool root is missing; FlowText then shows
            // nothing.
            if(mTempText != null && mEffectPoolRoot != null)
            {
                // Clones the NumText template and wraps it with the shared settings, and the clone
                // starts parented under the pool root.
                var mTemp = UnityEngine.GameObject.Instantiate(mTempText);
                if (mTemp != null)
                {
                    var mFlowText = new FlowNumText(numTextData, mTemp);
                    mFlowText.mNumText.transform.SetParent(mEffectPoolRoot.transform);
                    return mFlowText;
                }
            }
            return null;
        }

        /// <summary>
        ///  获取一个基础组件
        /// </summary>
        private BaseHeadItem CreatBaseItem(BuildUintType type)
        {
            // Build and Character each use their own global pool name. Any other type, or a pool
            // that cannot be popped, yields null.
            if(type == BuildUintType.Build)
            {
                //读取一个建筑头像组件
                var mPool = API.GlobalPool.PopPool("BuildHeadItem");
                if(mPool != null)
                {
                    //从池里面取组件
                    var mTempItem = mPool.PopItem();
                    // The object is reset to parent mRoot, world origin, identity rotation, unit
                    // scale and inactive; the create helpers call Active(true) afterwards.
                    mTempItem.transform.SetParent(mRoot.transform);
                    mTempItem.transform.position = Vector3.zero;
                    mTempItem.transform.rotation = Quaternion.identity;
                    mTempItem.transform.localScale = Vector3.one;
                    mTempItem.SetActive(false);
                    // A pooled object may already carry the component from an earlier use, so the
                    // component is added only when it is missing.
                    var mHead = mTempItem.GetComponent<BuildHeadItem>();
                    //根据GameObject绑定组件
                    if (mHead == null)
                    {
                        mHead = mTempItem.AddComponent<BuildHeadItem>();
                    }
                    // SetRoot receives the object's own RectTransform.
                    mHead.SetRoot(mTempItem.GetComponent<RectTransform>());
                    return mHead;
                }
                return null;
            }
            else if(type == BuildUintType.Character)
            {
                //读取一个人物头像组件
                var mPool = API.GlobalPool.PopPool("CharacterItem");
                // Same reset and binding as the build branch, but with the character pool and
                // CharacterHeadItem.
                if (mPool != null)
                {
                    //从池里面取组件
                    var mTempItem = mPool.PopItem();
                    mTempItem.transform.SetParent(mRoot.transform);
                    mTempItem.transform.position = Vector3.zero;
                    mTempItem.transform.rotation = Quaternion.identity;
                    mTempItem.transform.localScale = Vector3.one;
                    mTempItem.SetActive(false);
                    var mHead = mTempItem.GetComponent<CharacterHeadItem>();
                    //根据GameObject绑定组件
                    if (mHead == null)
                    {
                        mHead = mTempItem.AddComponent<CharacterHeadItem>();
                    }
                    mHead.SetRoot(mTempItem.GetComponent<RectTransform>());
                    return mHead;
                }
                return null;
            }
            return null;
        }


        /// <summary>
        /// Floats num above the head stored under mType and index, and does nothing if that head is
        /// absent or no text can be obtained. The text is reparented to the head, listened on for
        /// its finish, made visible, played from the head's RootPosition, and recorded in
        /// UseEffectPools.
        /// </summary>
        public void FlowText(BuildUintType mType, int index, int num)
        {
            if(mHeadItemDic != null && mHeadItemDic.ContainsKey(mType))
            {
                if (mHeadItemDic[mType].ContainsKey(index))
                {
                    var mHeadItem = mHeadItemDic[mType][index];
                    if(mHeadItem != null)
                    {
                        var mText = GetNumText();
                        if (mText != null)
                        {
                            mText.mNumText.transform.SetParent(mHeadItem.transform);
                            // The finish listener is registered under the OnRegionItemClick id,
                            // and OnFlowTexFinish removes it under the same id.
                            mText.AddEventListener(OnRegionItemClick, OnFlowTexFinish);
                            mText.mNumText.gameObject.SetActive(true);
                            mText.Play(mHeadItem.RootPosition, num);
                            UseEffectPools.Add(mText);
                        }
                    }
                }               
            }
        }

        /// <summary>
        /// Returns a finished text to the idle list. It expects a BubbleEvent whose first data
        /// object is the FlowNumText; it then unregisters the listener, hides the text and parents
        /// it back under the pool root. Events of any other shape are ignored.
        /// </summary>
        private void OnFlowTexFinish(BubbleEventBase bEvent)
        {
            if(bEvent != null)
            {
                var mTempEvent = bEvent as BubbleEvent;
                if(mTempEvent != null)
                {
                    var mText = mTempEvent.data.GetObject(0) as FlowNumText;
                    if(mText != null)
                    {
                        mText.RemoveEventListener(OnRegionItemClick, OnFlowTexFinish);
                        EffectPools.Add(mText);
                        mText.mNumText.gameObject.SetActive(false);     //回归队列后关闭
                        mText.mNumText.transform.SetParent(mEffectPoolRoot.transform);   //放置到对象池底下
                    }
                }
            }
        }

        /// <summary>
        /// Every head comes from CreatBaseItem, which means a pooled object.
        /// </summary>
        private BaseHeadItem GetBaseHeadItem(BuildUintType type)
        {
            return CreatBaseItem(type);
        }
		/// <summary>
		/// Only forwards to the base; head tags and texts are not touched on show or hide.
		/// </summary>
		public override void OnShow(VarStore varstore)
		{
			base.OnShow(varstore);

        }

		public override void OnHide()
		{
			base.OnHide();

		}

		/// <summary>
		/// Tears down in a fixed order: the named timer, then idle texts, then texts in use, then
		/// every head is destroyed and pushed back to its pool, and the base destroy runs last.
		/// </summary>
		public override void OnDestroy()
		{
            if (Helper.Timer.IsHaveTimer("UpdateHeadPosition"))
            {
                Helper.Timer.DestroyTimer("UpdateHeadPosition");
            }
            //清理数组
            if (EffectPools != null)
            {
                // Destroys from the front until the list is empty, so the Clear that follows has
                // nothing left to remove.
                while(EffectPools.Count > 0)
                {
                    EffectPools[0].Destroy();
                    EffectPools.RemoveAt(0);
                }
                EffectPools.Clear();
            }
            //清理飘字数组
            if (UseEffectPools != null)
            {
                // Texts handed out by FlowText are destroyed here whether or not they have
                // finished playing.
                while (UseEffectPools.Count > 0)
                {
                    UseEffectPools[0].Destroy();
                    UseEffectPools.RemoveAt(0);
                }
                UseEffectPools.Clear();
            }

            //清理数组
            if (mHeadItemDic != null && mHeadItemDic.Count > 0)
            {
                BuildUintType mTempKey = BuildUintType.None;
                DictionaryEx<int, BaseHeadItem> mTempDic = null;
                BaseHeadItem mTempItem = null;
                // Both pools are fetched once before the loop and used for every head of their
                // type.
                var BuildPool = API.GlobalPool.PopPool("BuildHeadItem");
                var CharPool = API.GlobalPool.PopPool("CharacterItem");
                for (int i = 0; i < mHeadItemDic.Count; i++)
                {
                    mTempKey = mHeadItemDic.GetKey(i);
                    // Entries under None are skipped, and null or empty inner dictionaries are
                    // passed over.
                    if(mTempKey != BuildUintType.None)
                    {
                        mTempDic = mHeadItemDic[mTempKey];
                        if (mTempDic == null || mTempDic.Count == 0)
                            continue;
                        for (int j = 0; j < mTempDic.Count; j++)
                        {
                            mTempItem = mTempDic.GetValue(j);
                            if(mTempItem != null)
                            {
                                // Each head is destroyed as an item first, and then its GameObject
                                // is pushed to the pool matching its key. Heads under any other
                                // key are only destroyed.
                                mTempItem.Destroy();      //回收资源
                                if (mTempKey == BuildUintType.Build)
                                {
                                    BuildPool.PushItem(mTempItem.gameObject);
                                }
                                else if (mTempKey == BuildUintType.Character)
                                {
                                    CharPool.PushItem(mTempItem.gameObject);
                                }
                            }
                        }
                        mTempDic.Clear();
                    }
                }
                // With the outer dictionary empty, later Add calls create fresh buckets.
                mHeadItemDic.Clear();
            }
			base.OnDestroy();
		}

        /// <summary>
        /// Creates the build head for the unit's build id, or refreshes it if it is already
        /// present, and then reorders all build heads. The refresh store holds name, level, timer,
        /// build id, state, end timer and can-level-up, in the same order as CreatBuildHeadItem, so
        /// a change to one path must be mirrored in the other.
        /// </summary>
        public void AddBuildHeadInfo(Transform trans, BuildUnit unit, string strName, int mlevel, BuildState state , long mEndTimer, bool canLevelUp, long timer = 0)
        {
            if (mHeadItemDic == null) return;
            if (mHeadItemDic.ContainsKey(BuildUintType.Build))
            {
                if(!mHeadItemDic[BuildUintType.Build].ContainsKey(unit.GetBuildID()))
                {
                    var mItem = CreatBuildHeadItem(trans, unit, strName, mlevel, state, mEndTimer, canLevelUp, timer);
                    // A failed creation leaves the id absent, so the next call for it tries again.
                    if(mItem != null)
                        mHeadItemDic[BuildUintType.Build].Add(unit.GetBuildID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddString(strName);
                    mStore.AddInt(mlevel);
                    mStore.AddInt64(timer);
                    mStore.AddInt(unit.GetBuildID());
                    mStore.AddInt((int)state);
                    mStore.AddInt64(mEndTimer);
                    mStore.AddBool(canLevelUp);
                    mHeadItemDic[BuildUintType.Build][unit.GetBuildID()].OnShow(mStore);
                }
            }
            else
            {
                // The Build bucket is added only if its first item was created, so a failure
                // leaves no empty bucket behind.
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatBuildHeadItem(trans, unit, strName, mlevel, state, mEndTimer, canLevelUp, timer);
                if (mItem != null)
                {
                    mTempDic.Add(unit.GetBuildID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Build, mTempDic);
                }
            }
            // Runs after both the create path and the refresh path, so every build head gets
            // SetLast again on each call.
            UpdateBuildHeadPos();
        }

        /// <summary>
        /// 重新设定位置
        /// </summary>
        private void UpdateBuildHeadPos()
        {
            // Calls SetLast on every non-null build head, in dictionary order.
            if(mHeadItemDic != null && mHeadItemDic.ContainsKey(BuildUintType.Build))
            {
                var mBuildDic = mHeadItemDic[BuildUintType.Build];
                if(mBuildDic != null && mBuildDic.Count > 0)
                {
                    //在遍历过程中不能增删元素
                    foreach(var mItem in mBuildDic)
                    {
                        if(mItem.Value != null)
                        {
                            mItem.Value.SetLast();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a build head whose y offset is half the sprite height scaled by 1/100, plus the
        /// configured offset for the build type. For example, height 240 gives 240 / 100 * 0.5 =
        /// 1.2, and a configured offset of (0, 0.3, 0) makes the total (0, 1.5, 0). When build is
        /// null the offset stays (0, 1, 0).
        /// </summary>
        private BuildHeadItem CreatBuildHeadItem(Transform trans, BuildUnit build,string strName, int mlevel, BuildState state, long mEndTimer, bool canLevelUp, long timer = 0)
        {
            var mTempItem = GetBaseHeadItem(BuildUintType.Build) as BuildHeadItem;
            mTempItem.Active(true);
            Vector3 offset = new Vector3(0, 1, 0);
            if(build != null)
            {
                offset.y = build.GetSpriteHeight() / 100f * 0.5f;
                offset += GetBuildHeadOffset((int)build.GetBuildType());
            }
            // Init receives the panel Canvas, the followed transform and the offset, and OnStart
            // runs before OnShow.
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.name = "BuildHeadItem_" + build.GetBuildID();
            var mStore = VarStore.CreateVarStore();
            mStore.AddString(strName);
            mStore.AddInt(mlevel);
            mStore.AddInt64(timer);
            mStore.AddInt(build.GetBuildID());
            mStore.AddInt((int)state);
            mStore.AddInt64(mEndTimer);
            mStore.AddBool(canLevelUp);
            mTempItem.OnShow(mStore);
            // The free speed-up handler is registered first and the paid speed-up handler second.
            mTempItem.RegisterCallBack(OnClickHeadFreeSpeedUp, OnSpeedUpHandler);
            return mTempItem;
        }
        /// <summary>
        /// 获取头像显示的偏移值
        /// </summary>
        private Vector3 GetBuildHeadOffset(int mBuildType)
        {
            // Returns the BuildHeadOffset of the build info for this type from
            // MainCityDataService. It returns zero when the service is not running or has no info
            // for the type.
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var mMainCityService = API.DataService.Get<MainCityDataService>();
                if(mMainCityService != null)
                {
                    var build = mMainCityService.GetBuildInfo(mBuildType);
                    if(build != null)
                    {
                        return build.BuildHeadOffset;
                    }
                }
            }
            return Vector3.zero;
        }



        /// <summary>
        /// Plays the click sound and dispatches OnClickSpeedUp, with the block id as its only int.
        /// </summary>
        private void OnSpeedUpHandler(int mBlackID)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt(mBlackID);
            DispatchEvent(new BubbleEvent(OnClickSpeedUp, mStore));
        }

        /// <summary>
        /// Looks up the build unit by block id in the running MainCitySceneService and dispatches
        /// ClickFreeSpeedUp with the build type first and the block id second. The sound always
        /// plays, but nothing is dispatched when the scene service is not running or the unit is
        /// not found.
        /// </summary>
        private void OnClickHeadFreeSpeedUp(int mBlackID)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                var mCityService = API.SceneService.Get<MainCitySceneService>();
                if(mCityService != null)
                {
                    var build = mCityService.buildingHelper.GetBuildUnit(mBlackID);
                    if (build != null)
                    {
                        var mStore = VarStore.CreateVarStore();
                        mStore.AddInt((int)build.GetBuildType());
                        mStore.AddInt(mBlackID);
                        DispatchEvent(new BubbleEvent((int)HeadInfoEvent.ClickFreeSpeedUp, mStore));
                    }
                }

            }
        }

        /// <summary>
        /// 设定计时器
        /// </summary>
        public void ShowBuildTimer(bool upgrade, int mBlankID, BuildState state, long timer, long mEndTimer)
        {
            // A timer above zero shows the countdown with the given end time and state. Zero or
            // less removes the timer, passing upgrade and the end time to DestroyTimer. Ids with
            // no build head are ignored.
            if (mHeadItemDic == null || mHeadItemDic.Count == 0) return;
            if (mHeadItemDic.ContainsKey(BuildUintType.Build))
            {
                var mTempDic = mHeadItemDic[BuildUintType.Build];
                if (mTempDic != null && mTempDic.Count > 0 && mTempDic.ContainsKey(mBlankID))
                {
                    // The cast skips entries that are not BuildHeadItem.
                    var mTempHead = mTempDic[mBlankID] as BuildHeadItem;
                    if (mTempHead != null)
                    {
                        if(timer > 0)
                        {
                            mTempHead.ShowTime(timer, mEndTimer, state);
                        }
                        else
                        {
                            mTempHead.DestroyTimer(upgrade, mEndTimer);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新建筑等级
        /// </summary>
        public void UpdateBuildLevel(int mBlankID, int Level)
        {
            // Does nothing when no build head exists for this id.
            if (mHeadItemDic == null || mHeadItemDic.Count == 0) return;
            if (mHeadItemDic.ContainsKey(BuildUintType.Build))
            {
                var mTempDic = mHeadItemDic[BuildUintType.Build];
                if (mTempDic != null && mTempDic.Count > 0 && mTempDic.ContainsKey(mBlankID))
                {
                    var mTempHead = mTempDic[mBlankID] as BuildHeadItem;
                    if (mTempHead != null)
                    {
                        mTempHead.UpdateLevel(Level);
                    }
                }
            }
        }

        /// <summary>
        /// 更新是否能升级
        /// </summary>
        public void UpdateCanLevelUp(int mBlankID, bool CanLevelUp)
        {
            // Does nothing when no build head exists for this id; otherwise it passes the flag
            // straight to the head.
            if (mHeadItemDic == null || mHeadItemDic.Count == 0) return;
            if (mHeadItemDic.ContainsKey(BuildUintType.Build))
            {
                var mTempDic = mHeadItemDic[BuildUintType.Build];
                if (mTempDic != null && mTempDic.Count > 0 && mTempDic.ContainsKey(mBlankID))
                {
                    var mTempHead = mTempDic[mBlankID] as BuildHeadItem;
                    if (mTempHead != null)
                    {
                        mTempHead.UpdateCanLevelUp(CanLevelUp);
                    }
                }
            }
        }


        /// <summary>
        /// 添加头像框(转化对象)
        /// </summary>
        public void AddTransferObjectHeadInfo(Transform trans, TransferObject taskObject, string heroName, string heroPic)
        {
            // Creates or refreshes the character head for the NPC id. Every character kind shares
            // the single Character bucket keyed by NPC id, so an id that is already present is
            // refreshed through OnShow no matter which kind created it. The refresh store holds
            // type, hero name, hero picture and NPC id, matching the creator.
            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans, heroName, heroPic);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(heroName);
                    mStore.AddString(heroPic);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                // The Character bucket is added only together with its first item, so a failed
                // creation leaves no bucket.
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans, heroName, heroPic);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }
        }


        /// <summary>
        /// 添加头像框(功能模块对象)
        /// </summary>
        public void AddFormationObjectHeadInfo(Transform trans, FormationObject taskObject, string heroName, string heroPic)
        {
            // Follows the same flow and store layout as transfer objects, but uses the formation
            // creator.
            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans, heroName, heroPic);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(heroName);
                    mStore.AddString(heroPic);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans, heroName, heroPic);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }
        }


        /// <summary>
        /// 可接任务
        /// </summary>
        public void AddTaskObjectHeadInfo(Transform trans, TaskObject taskObject)
        {
            // While GuideDataService is running and reports a guide, task heads are neither
            // created nor refreshed.
            if(API.DataService.StateRunning<GuideDataService>() && API.DataService.Get<GuideDataService>().HasGuide())
            {
                return;
            }

            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    // The task refresh store holds type, task id, has-task flag, NPC id and row,
                    // matching the task creator.
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddInt(taskObject.TaskID);
                    mStore.AddBool(taskObject.HaskTask);
                    mStore.AddInt(taskObject.GetNpcID());
                    mStore.AddInt(taskObject.Row);
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }

        }

        /// <summary>
        /// Creates or refreshes an unlock head; its store holds type, NPC name, NPC level and NPC
        /// id.
        /// </summary>
        public void AddUnLockObjectHeadInfo(Transform trans, UnLockObject taskObject)
        {
            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(taskObject.NpcName);
                    mStore.AddInt(taskObject.NpcLevel);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }
        }

        /// <summary>
        /// 添加挑战玩家
        /// </summary>
        public void AddChallengeObjectHeadInfo(Transform trans, ChallengeObject taskObject)
        {
            // A challenge with DisableChallenge set gets no head, and an existing head is not
            // refreshed. The flag is read only after the dictionary check passes.
            if (mHeadItemDic == null || taskObject.DisableChallenge) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    // The challenge store holds type, challenge name, challenge type and NPC id.
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(taskObject.ChallengeName);
                    mStore.AddInt(taskObject.ChallengeType);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }

        }

        /// <summary>
        /// 添加商船对象
        /// </summary>
        public void AddBattleArenaObjectHeadInfo(Transform trans, BattleArenaObject taskObject)
        {
            // The arena store holds type, the npcInfo name and NPC id, the same layout used for
            // training and ruins heads.
            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(taskObject.npcInfo.Name);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }
        }

        /// <summary>
        /// 添加修行对象
        /// </summary>
        public void AddTrainGeneralObjectHeadInfo(Transform trans, TrainGeneralObject taskObject)
        {
            // Same flow and store layout as arena heads, using the training creator.
            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(taskObject.npcInfo.Name);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }
        }

        /// <summary>
        /// 添加废墟海战对象
        /// </summary>
        public void AddRuinsBattleObjectHeadInfo(Transform trans, RuinsBattleObject taskObject)
        {
            // Same flow and store layout as arena heads, using the ruins creator.
            if (mHeadItemDic == null) return;

            if (mHeadItemDic.ContainsKey(BuildUintType.Character))
            {
                if (!mHeadItemDic[BuildUintType.Character].ContainsKey(taskObject.GetNpcID()))
                {
                    var mItem = CreatCharacterHeadItem(taskObject, trans);
                    if (mItem != null)
                        mHeadItemDic[BuildUintType.Character].Add(taskObject.GetNpcID(), mItem);
                }
                else
                {
                    var mStore = VarStore.CreateVarStore();
                    mStore.AddInt((int)taskObject.GetCharacterType());
                    mStore.AddString(taskObject.npcInfo.Name);
                    mStore.AddInt(taskObject.GetNpcID());
                    mHeadItemDic[BuildUintType.Character][taskObject.GetNpcID()].OnShow(mStore);
                }
            }
            else
            {
                DictionaryEx<int, BaseHeadItem> mTempDic = new DictionaryEx<int, BaseHeadItem>();
                var mItem = CreatCharacterHeadItem(taskObject, trans);
                if (mItem != null)
                {
                    mTempDic.Add(taskObject.GetNpcID(), mItem);
                    mHeadItemDic.Add(BuildUintType.Character, mTempDic);
                }
            }
        }

        /// <summary>
        ///创建头像
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(TransferObject taskObject, Transform trans, string heroName, string heroPic)
        {
            // Creates a transfer head. The offset y is half the sprite height over 100, so height
            // 180 gives 0.9, and no per-type offset is added. Only OnClickHead is registered.
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_" ,taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead,null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(heroName);
            mStore.AddString(heroPic);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        ///创建头像(功能模块头像)
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(FormationObject taskObject, Transform trans, string heroName, string heroPic)
        {
            // Same as the transfer creator, with the store built from the given hero name and
            // picture.
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead,null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(heroName);
            mStore.AddString(heroPic);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        /// Creates a challenge head with the challenge name and type in its store; only OnClickHead
        /// is registered.
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(ChallengeObject taskObject, Transform trans)
        {
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead, null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(taskObject.ChallengeName);
            mStore.AddInt(taskObject.ChallengeType);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }


        /// <summary>
        /// Creates an arena head; the name comes from npcInfo and only OnClickHead is registered.
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(BattleArenaObject taskObject, Transform trans)
        {
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead, null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(taskObject.npcInfo.Name);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        /// Creates a training head with the same offset rule and store layout as the arena creator.
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(TrainGeneralObject taskObject, Transform trans)
        {
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead, null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(taskObject.npcInfo.Name);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        /// Creates a ruins head with the same offset rule and store layout as the arena creator.
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(RuinsBattleObject taskObject, Transform trans)
        {
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead, null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(taskObject.npcInfo.Name);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        ///创建头像
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(TaskObject taskObject, Transform trans)
        {
            // Task heads are the only character heads that register a second callback,
            // OnTaskItemClick.
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead, OnTaskItemClick);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddInt(taskObject.TaskID);
            mStore.AddBool(taskObject.HaskTask);
            mStore.AddInt(taskObject.GetNpcID());
            mStore.AddInt(taskObject.Row);
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        /// Creates an unlock head whose store carries the NPC name and level; only OnClickHead is
        /// registered.
        /// </summary>
        private CharacterHeadItem CreatCharacterHeadItem(UnLockObject taskObject, Transform trans)
        {
            var mTempItem = GetBaseHeadItem(BuildUintType.Character) as CharacterHeadItem;
            mTempItem.Active(true);
            mTempItem.name = API.StringHelper.StringBuilder("CharacterHeadItem_", taskObject.GetNpcID());
            Vector3 offset = new Vector3(0, 1, 0);
            offset.y = taskObject.GetSpriteHeight() / 100f * 0.5f;
            mTempItem.Init(Canvas, trans, offset);
            mTempItem.OnStart();
            mTempItem.RegisterCallBack(OnClickHead, null);
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)taskObject.GetCharacterType());
            mStore.AddString(taskObject.NpcName);
            mStore.AddInt(taskObject.NpcLevel);
            mStore.AddInt(taskObject.GetNpcID());
            mTempItem.OnShow(mStore);
            return mTempItem;
        }

        /// <summary>
        /// Dispatches OnClickCharacterHead with the character type first and the NPC id second.
        /// </summary>
        private void OnClickHead(CharacterType characterType, int NpcID)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt((int)characterType);
            mStore.AddInt(NpcID);
            DispatchEvent(new BubbleEvent(OnClickCharacterHead, mStore));
        }

        /// <summary>
        /// Dispatches OnTaskNpcClick with NPC id, task id and row, in that order.
        /// </summary>
        private void OnTaskItemClick(int NpcID, int mTaskID, int mRow)
        {
            API.Sound.PlayUIAudio("ButtonClick");
            var mStore = VarStore.CreateVarStore();
            mStore.AddInt(NpcID);
            mStore.AddInt(mTaskID);
            mStore.AddInt(mRow);
            DispatchEvent(new BubbleEvent(OnTaskNpcClick, mStore));
        }

        //移除头像
        public void RemoveHeadInfo(BuildUintType mType, int index)
        {
            // Removes one head. It destroys the item and pushes its GameObject to the pool for its
            // type, and heads of any other type are destroyed but not pooled. An inner bucket left
            // empty stays in the dictionary.
            if (mHeadItemDic != null && mHeadItemDic.ContainsKey(mType) && mHeadItemDic[mType].ContainsKey(index))
            {
                var mItem = mHeadItemDic[mType][index];
                if (mItem != null)
                {
                    mItem.Destroy();

                    if (mType == BuildUintType.Build)
                    {
                        var mPool= API.GlobalPool.PopPool("BuildHeadItem");
                        mPool.PushItem(mItem.gameObject);
                    }
                    else if (mType == BuildUintType.Character)
                    {
                        var mPool = API.GlobalPool.PopPool("CharacterItem");
                        mPool.PushItem(mItem.gameObject);
                    }
                }
                // The key is removed even when the stored value was null.
                mHeadItemDic[mType].Remove(index);
            }
        }
    }
}

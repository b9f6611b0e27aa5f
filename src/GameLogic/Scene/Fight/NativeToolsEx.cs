/*
 * Wraps the FsBattleDll native battle library in static methods that create, step, query and
 * destroy battles, load and unload table data, and pass native messages to managed handlers.
 * InitNative must run first, because it creates the three handler dictionaries, keeps the four
 * callback delegates in static fields and registers them with native code. UnInitNative
 * unregisters them and nulls the actor and team dictionaries. Native messages enter through the
 * OnNativeRecive methods, which look up the message id, copy the optional parameter pointer into a
 * string and call the handler. Battle handles are plain IntPtr values that callers pass back into
 * every battle call.
 */
using AOT;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Civilization.Launch.Scene.Fight;
using Civilization.Launch;
using Civilization.Launch.Native;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// All state is static and shared by every caller, and no member takes a lock.
    /// </summary>
    public class NativeToolsEx
    {
        #region 回调
        /// <summary>
        /// The attribute lets AOT builds produce a native entry point for this static method, which
        /// native code reaches through printMessageCallback.
        /// </summary>
        [MonoPInvokeCallback(typeof(DebugLogHandle))]
        private static void OnNativeRequestPrintMessage(int msgLevel, string msg)
        {
            // msgLevel is matched against MessageLevel's implicit values 0, 1 and 2. For example,
            // a level of 1 goes to LogWarning, while 3 or -1 falls to the default branch and is
            // logged at normal level with a "msg level unknown" prefix.
            switch (msgLevel)
            {
                case (int)MessageLevel.INFOMATION:
                    LogHelper.Log(msg);
                    break;
                case (int)MessageLevel.WARNING:
                    LogHelper.LogWarning(msg);
                    break;
                case (int)MessageLevel.ERROR:
                    LogHelper.LogError(msg);
                    break;
                default:
                    LogHelper.Log("msg level unknown: " + msg);
                    break;
            }
        }

		#region Team
		/// <summary>
		/// Ids with no handler in NativeTeamNotiveFuncs are dropped without any log. The dictionary
		/// only exists between InitNative and UnInitNative, so this dispatch depends on that
		/// window.
		/// </summary>
		[MonoPInvokeCallback(typeof(BattleObjectMessageFromNative))]
        private static void OnNativeReciveTeamMessage(int messageId, System.IntPtr pTeam, System.IntPtr param)
        {
            if (NativeTeamNotiveFuncs.ContainsKey(messageId))
            {
                string pParams = string.Empty;
                // A zero param pointer means no payload, and the handler gets an empty string
                // rather than null. Otherwise PtrToStringAnsi copies the bytes up to the first
                // zero byte into a new managed string, so the handler never holds the native
                // buffer.
                if (param != System.IntPtr.Zero)
                {
                    pParams = Marshal.PtrToStringAnsi(param);
                }
                
                // pTeam is forwarded as is, so the handler can pass it to the team wrappers such
                // as GetTeamID or GetTeamPos.
                NativeTeamNotiveFuncs[messageId].Invoke(pTeam, pParams);
            }
        }
        #endregion

        /// <summary>
        /// Same lookup and payload rule as the team dispatch, but it reads NativeActorNotiveFuncs,
        /// which is filled by RegisterNativeActorCallBack.
        /// </summary>
        [MonoPInvokeCallback(typeof(BattleObjectMessageFromNative))]
        private static void OnNativeReciveActorMessage(int messageId, System.IntPtr pActor, System.IntPtr param)
        {
            if (NativeActorNotiveFuncs.ContainsKey(messageId))
            {
				string pParams = string.Empty;
                if (param != System.IntPtr.Zero)
                {
                    pParams = Marshal.PtrToStringAnsi(param);
                }
				
				NativeActorNotiveFuncs[messageId].Invoke(pActor, pParams);
            } 
        }
        
        /// <summary>
        /// Handles messages that carry both a source and a target actor pointer, and forwards both
        /// unchanged. On 32-bit Android InitNative never registers this method, so handlers added
        /// with RegisterNativeTwoActorsCallBack are not reached there.
        /// </summary>
        [MonoPInvokeCallback(typeof(BattleObjectToObjectMessageFromNative))]
        private static void OnNativeReciveTwoActorsMessage(int messageId, System.IntPtr srcActorm, System.IntPtr targetActor, System.IntPtr param)
        {
            if (NativeTwoActorsNotiveFuncs.ContainsKey(messageId))
            {
                string pParams = string.Empty;
                if (param != System.IntPtr.Zero)
                {
                    pParams = Marshal.PtrToStringAnsi(param);
                }

                NativeTwoActorsNotiveFuncs[messageId].Invoke(srcActorm, targetActor, pParams);
            }
          
        }
        #endregion

        #region 函数调用
        /// <summary>
        /// Sends clientDebugParam to one battle. Only CrateBattleWar calls it, right after the
        /// battle is created, and the returned pointer is not read.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeSetDebugParam")]
        static extern System.IntPtr NativeSetDebugParam(System.IntPtr pBattle, ref ClientDebugParam param);

        /// <summary>
        /// This is the only import here that states Cdecl; the others use the DllImport default
        /// calling convention. InitNative passes the printMessageCallback field so that the
        /// delegate native code holds is the one that field keeps reachable.
        /// </summary>
        [DllImport("FsBattleDll",CallingConvention=CallingConvention.Cdecl, EntryPoint = "NativeRegisterPrintCallbackFunc")]
        static extern void NativeRegisterPrintCallbackFunc(DebugLogHandle printMsgCallbackFunc);

        [DllImport("FsBattleDll", EntryPoint = "NativeUnRegisterPrintCallbackFunc")]
        static extern void NativeUnRegisterPrintCallbackFunc();

        /// <summary>
        /// Register and unregister pairs for the native message callbacks. InitNative calls the
        /// register side and UnInitNative the unregister side, with the same 32-bit Android
        /// exception for the Func2 pair.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeRegisterNativeMessageActorFunc")]
        static extern bool NativeRegisterNativeMessageActorFunc(BattleObjectMessageFromNative func);

        /// <summary>
        /// Registers the source-and-target actor callback. InitNative skips this call on 32-bit
        /// Android.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeRegisterNativeMessageActorFunc2")]
        static extern bool NativeRegisterNativeMessageActorFunc2(BattleObjectToObjectMessageFromNative func);
        
        [DllImport("FsBattleDll", EntryPoint = "NativeUnRegisterNativeMessageActorFunc")]
        static extern bool NativeUnRegisterNativeMessageActorFunc();

        [DllImport("FsBattleDll", EntryPoint = "NativeUnRegisterNativeMessageActorFunc2")]
        static extern bool NativeUnRegisterNativeMessageActorFunc2();

		#region Team
		[DllImport("FsBattleDll", EntryPoint = "NativeRegisterNativeMessageTeamFunc")]
        static extern bool NativeRegisterNativeMessageTeamFunc(BattleObjectMessageFromNative func);

        [DllImport("FsBattleDll", EntryPoint = "NativeUnRegisterNativeMessageTeamFunc")]
        static extern bool NativeUnRegisterNativeMessageTeamFunc();
		#endregion

		/// <summary>
		/// Public, so callers can reach this entry directly, without the exception guard that
		/// SetBattleLogPath adds.
		/// </summary>
		[DllImport("FsBattleDll", EntryPoint = "NativeSetBattleLogPath")]
        public static extern void NativeSetBattleLogPath(string logpath);

        [DllImport("FsBattleDll", EntryPoint = "NativeSetBattleLogEnable")]
        public static extern void NativeSetBattleLogEnable(bool enable);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetVersionInfo")]
        static extern System.IntPtr NativeGetVersionInfo();

        /// <summary>
        /// The native order is terrain, then randomSeed. The managed wrappers CrateBattleWar and
        /// CreateBattleBackgroundWar take randomSeed first and reorder the two arguments when they
        /// call in.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeCrateBattle")]
        static extern System.IntPtr NativeCrateBattle(byte[] data, uint terrain, uint randomSeed, string reportId);
        
        [DllImport("FsBattleDll", EntryPoint = "NativeCrateBackgroundBattle")]
        static extern System.IntPtr NativeCrateBackgroundBattle(byte[] data, uint terrain, uint randomSeed, string reportid);

        /// <summary>
        /// Returns a pointer to a native string, or zero. GetActorProp turns zero into an empty
        /// string.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorProp")]
        static extern System.IntPtr NativeGetActorProp(IntPtr m_pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetTeamProp")]
        static extern System.IntPtr NativeGetTeamProp(IntPtr m_pActor);

        /// <summary>
        /// Both skill-stage imports return a pointer that the managed wrappers discard.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeBattlePassiveSkillStage")]
        static extern System.IntPtr NativeBattlePassiveSkillStage(System.IntPtr pBattle);

        [DllImport("FsBattleDll", EntryPoint = "NativeBattleCommandSkillStage")]
        static extern System.IntPtr NativeBattleCommandSkillStage(System.IntPtr pBattle);

        [DllImport("FsBattleDll", EntryPoint = "NativeBattleInitByJson")]
        static extern bool NativeBattleInitByJson(System.IntPtr battle, string attackerJson, string defendJson);

        /// <summary>
        /// dTime comes unchanged from the deltaTime argument of Update.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeUpdate")]
        static extern void NativeUpdate(System.IntPtr battle, int dTime);

        [DllImport("FsBattleDll", EntryPoint = "NativeIsBattleEnd")]
        static extern bool NativeIsBattleEnd(System.IntPtr battle);

        /// <summary>
        /// GetBattleResult copies this pointer into a string, while NativeGetBattleResultInt gives
        /// an integer form read by GetBattleResultInt.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeGetBattleResult")]
        static extern System.IntPtr NativeGetBattleResult(System.IntPtr battle);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetBattleResultInt")]
        static extern int NativeGetBattleResultInt(System.IntPtr battle);

        [DllImport("FsBattleDll", EntryPoint = "NativeBattleDestory")]
        static extern void NativeBattleDestory(System.IntPtr battle);

        /// <summary>
        /// Writes into the caller's ActorPos through ref and returns a success flag. The same
        /// ActorPos type also carries velocity and team position in the imports below.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorPos")]
        static extern bool NativeGetActorPos(System.IntPtr pActor, ref ActorPos position);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetSubSoldierType")]
        static extern int NativeGetSubSoldierType(System.IntPtr m_pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetSoldierType")]
        static extern int NativeGetSoldierType(System.IntPtr m_pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetTeamSoldierCount")]
        static extern int NativeGetTeamSoldierCount(System.IntPtr m_pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorID")]
        static extern int NativeGetActorID(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorState")]
        static extern int NativeGetActorState(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorAttackType")]
        static extern int NativeGetActorAttackType(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorTarget")]
        static extern System.IntPtr NativeGetActorTarget(System.IntPtr pActor);
		
		[DllImport("FsBattleDll", EntryPoint = "NativeGetActorAttackSpeedPercent")]
        static extern int NativeGetActorAttackSpeedPercent(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorRadius")]
        static extern float NativeGetActorRadius(System.IntPtr pActor);

		[DllImport("FsBattleDll", EntryPoint = "NativeGetActorCollisionRadius")]
        static extern float NativeGetActorCollisionRadius(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorVelocity")]
        static extern bool NativeGetActorVelocity(System.IntPtr pActor, ref ActorPos velocity);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetArmyTypeByActor")]
        static extern int NativeGetArmyTypeByActor(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetActorTeamID")]
        static extern int NativeGetActorTeamID(System.IntPtr pActor);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetArmyTypeByTeam")]
        static extern int NativeGetArmyTypeByTeam(System.IntPtr pTeam);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetTeamID")]
        static extern int NativeGetTeamID(System.IntPtr pTeam);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetArmyPos")]
        static extern int NativeGetArmyPos(System.IntPtr pTeam);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetTeamState")]
        static extern int NativeGetTeamState(System.IntPtr pTeam);

        [DllImport("FsBattleDll", EntryPoint = "NativeGetTeamPos")]
        static extern bool NativeGetTeamPos(System.IntPtr pTeam, ref ActorPos velocity);

        /// <summary>
        /// Each Load import takes table text plus an explicit size and returns success. Each is
        /// paired with a Destory import that the matching UnLoad wrapper calls. The size is
        /// forwarded exactly as the caller passes it; nothing here compares it to the text length.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeLoadSoldierTypeData")]
        static extern bool NativeLoadSoldierTypeData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadChangeModelData")]
        static extern bool NativeLoadChangeModelData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeSoldierTypeDataDestory")]
        static extern void NativeSoldierTypeDataDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeChangeModelDataDestory")]
        static extern void NativeChangeModelDataDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadTeamActorNumData")]
        static extern bool NativeLoadTeamActorNumData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeTeamActorNumDataDestory")]
        static extern void NativeTeamActorNumDataDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadFormationData")]
        static extern bool NativeLoadFormationData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeFormationDataDestory")]
        static extern void NativeFormationDataDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadSkillData")]
        static extern bool NativeLoadSkillData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeSkillDataDestory")]
        static extern void NativeSkillDataDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadSkillConditionData")]
        static extern bool NativeLoadSkillConditionData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeSkillConditionDataDestory")]
        static extern void NativeSkillConditionDataDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadSkillEffectData")]
        static extern bool NativeLoadSkillEffectData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeSkillEffectDataDestory")]
        static extern void NativeSkillEffectDataDestory();


        [DllImport("FsBattleDll", EntryPoint = "NativeLoadSkillEffectClassifyInfo")]
        static extern bool NativeLoadSkillEffectClassifyInfo(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeSkillEffectClassifyInfoDestory")]
        static extern void NativeSkillEffectClassifyInfoDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadSkillEffectConditionInfo")]
        static extern bool NativeLoadSkillEffectConditionInfo(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeSkillEffectConditionInfoDestory")]
        static extern void NativeSkillEffectConditionInfoDestory();

        [DllImport("FsBattleDll", EntryPoint = "NativeLoadBattleConfigData")]
        static extern bool NativeLoadBattleConfigData(string data, int size);

        [DllImport("FsBattleDll", EntryPoint = "NativeBattleConfigDataDestory")]
        static extern void NativeBattleConfigDataDestory();

        /// <summary>
        /// Width and height are read together by GetBattleBounds to size the battle area.
        /// </summary>
        [DllImport("FsBattleDll", EntryPoint = "NativeBattleWidth")]
        static extern float NativeBattleWidth(System.IntPtr pBattle);

        [DllImport("FsBattleDll", EntryPoint = "NativeBattleHeight")]
        static extern float NativeBattleHeight(System.IntPtr pBattle);

        #endregion

        #region 变量
        /// <summary>
        /// These maps link a message id to its handler. Each map holds at most one handler per id,
        /// but the same id may appear in several maps; when it does, UnRegisterNativeActorCallBack
        /// removes it from the actor map before the two-actor map.
        /// </summary>
        private static Dictionary<int, ReciveNativeTwoActorsParamsHandler> NativeTwoActorsNotiveFuncs;
        private static Dictionary<int, ReciveNativeMessageParamsHandler> NativeActorNotiveFuncs;
        private static Dictionary<int, ReciveNativeMessageParamsHandler> NativeTeamNotiveFuncs;
        /// <summary>
        /// Debug settings written by SetDebugParam. They are sent to each battle that
        /// CrateBattleWar creates, and they persist across battles until they are set again.
        /// </summary>
        private static ClientDebugParam clientDebugParam;
        /// <summary>
        /// Cache behind Version, where an empty string means the version has not been read
        /// successfully yet.
        /// </summary>
        private static string mVersion = string.Empty;
        #endregion

        #region delegate
        public delegate void ProfilerBeginSample(string name);
        public delegate void ProfilerEndSample();
        /// <summary>
        /// Signature native code uses to send a level and a text. OnNativeRequestPrintMessage maps
        /// the level to a log call.
        /// </summary>
        public delegate void DebugLogHandle(int type, string message);
        /// <summary>
        /// Hold the delegates given to the native register calls, so they stay alive for as long
        /// as native code may call them.
        /// </summary>
        private static DebugLogHandle printMessageCallback;
        /// <summary>
        /// Native-facing signature for actor and team messages. The parameter pointer is turned
        /// into a string before ReciveNativeMessageParamsHandler is called.
        /// </summary>
        private delegate void BattleObjectMessageFromNative(int messageId, System.IntPtr pActor, System.IntPtr pParams);
        /// <summary>
        /// Form that registering code supplies. It receives the raw actor or team pointer and the
        /// decoded parameter string, which is empty when no payload was sent.
        /// </summary>
        public delegate void ReciveNativeMessageParamsHandler(System.IntPtr pActor, string pParams);
        private static BattleObjectMessageFromNative actorMessageCallback;
        private delegate void BattleObjectToObjectMessageFromNative(int messageId, System.IntPtr psrcActor, System.IntPtr ptargetActor, System.IntPtr pParams);
        private static BattleObjectToObjectMessageFromNative twoActorsMessageCallback;
        public delegate void ReciveNativeTwoActorsParamsHandler(System.IntPtr srcActorm, System.IntPtr targetActor, string pParams);
        /// <summary>
        /// Team messages reuse the single-actor native signature, so the same register shape serves
        /// both.
        /// </summary>
        private static BattleObjectMessageFromNative teamMessageCallback;
        #endregion

        /// <summary>
        /// Values are matched by position against the native level: 0 is information, 1 is warning
        /// and 2 is error. Reordering these members would change the mapping.
        /// </summary>
        private enum MessageLevel
        {
            INFOMATION,
            WARNING,
            ERROR           
        }

        /// <summary>
        /// Reads the native version once and caches it. If native code returns no string, mVersion
        /// stays empty and the next read calls native code again.
        /// </summary>
        public static string Version
        {
            get
            {
                if (string.IsNullOrEmpty(mVersion))
                {
                    mVersion = GetBattleVersion();
                }
                return mVersion;
            }
        }

        /// <summary>
        /// Call this before any Register callback method and before battles that send messages.
        /// Calling it again replaces all three dictionaries, which drops every handler registered
        /// so far.
        /// </summary>
        public static void InitNative()
        {
            // The log path is set first. A failure there is caught and logged inside
            // SetBattleLogPath, so initialisation continues.
            string pLogPath = LaunchInfo.LogPath();
            SetBattleLogPath(pLogPath);

            NativeActorNotiveFuncs = new Dictionary<int, ReciveNativeMessageParamsHandler>();
            NativeTeamNotiveFuncs = new Dictionary<int, ReciveNativeMessageParamsHandler>();
            NativeTwoActorsNotiveFuncs = new Dictionary<int, ReciveNativeTwoActorsParamsHandler>();

            // The fields are assigned before the register calls, so each delegate handed to native
            // code is the exact object its field keeps.
            printMessageCallback = OnNativeRequestPrintMessage;
            actorMessageCallback = OnNativeReciveActorMessage;
            twoActorsMessageCallback = OnNativeReciveTwoActorsMessage;
            teamMessageCallback = OnNativeReciveTeamMessage;
            //设置打印回调
            NativeRegisterPrintCallbackFunc(printMessageCallback);
            //设置原生发来的单个Actor的消息处理函数
            NativeRegisterNativeMessageActorFunc(actorMessageCallback);
            //设置原生发来针对两个actor的函数
            if (LaunchInfo.bAndroid)
            {
                // Leaves the two-actor callback unregistered on 32-bit Android, as the inner
                // comment says registration errors there. 64-bit Android registers it.
                if(IntPtr.Size==4)
                {
                    //32位下不添加消息，否则报错
                }
                else
                {
                    NativeRegisterNativeMessageActorFunc2(twoActorsMessageCallback);
                }
            }
            else
            {
                NativeRegisterNativeMessageActorFunc2(twoActorsMessageCallback);
            }
			//设置原生发来的单个Team的消息接口
			NativeRegisterNativeMessageTeamFunc(teamMessageCallback);
        }

        /// <summary>
        /// Mirrors InitNative. It skips the two-actor unregister on 32-bit Android for the same
        /// reason it was never registered there.
        /// </summary>
        public static void UnInitNative()
        {
            // The native callbacks are detached first, and the dispatch dictionaries are nulled
            // only after that.
            NativeUnRegisterPrintCallbackFunc();
            NativeUnRegisterNativeMessageActorFunc();
            NativeUnRegisterNativeMessageTeamFunc();
            if (LaunchInfo.bAndroid)
            {
                if (IntPtr.Size == 4)
                {
                    //32位下不添加消息，否则报错
                }
                else
                {
                    NativeUnRegisterNativeMessageActorFunc2();
                }

            }
            else
            {
                NativeUnRegisterNativeMessageActorFunc2();
            }
            // Only the actor and team maps are cleared and nulled; NativeTwoActorsNotiveFuncs
            // keeps its entries until InitNative replaces it. Until InitNative runs again,
            // RegisterNativeActorCallBack and RegisterNativeTeamCallBack would hit a null
            // dictionary.
            NativeActorNotiveFuncs.Clear();
            NativeActorNotiveFuncs = null;
            NativeTeamNotiveFuncs.Clear();
            NativeTeamNotiveFuncs = null;
        }

        /// <summary>
        /// Releases all ten native tables whether or not each was loaded. Each Complete flag is
        /// reset, so later Load calls go back to native code.
        /// </summary>
        public static void UnLoadBattleData()
        {
            UnLoadChangeModelData();
            UnLoadFormationData();
            UnLoadSoliderTypeData();
            UnLoadTeamActorNumData();
            UnLoadSkillData();
            UnLoadSkillConditionData();
            UnLoadSkillEffectData();
            UnLoadSkillEffectClassifyInfo();
            UnLoadBattleConfigData();
            UnLoadSkillEffectConditionInfo();
        }

        /// <summary>
        /// Only stores the values, which reach native code when CrateBattleWar next creates a
        /// battle, so call this before creation. The bools become 1 or 0: for example, (50, true,
        /// false) stores actorCount 50, isDisableHeroSkill 1 and isDisableHeroAttr 0.
        /// </summary>
        public static void SetDebugParam(int actorCount, bool isDisableHeroSkill, bool isDisableHeroAttr)
        {
            clientDebugParam.actorCount = actorCount;
            clientDebugParam.isDisableHeroSkill = isDisableHeroSkill?1:0;
            clientDebugParam.isDisableHeroAttr = isDisableHeroAttr?1:0;
        }

        #region 加载数据
        /// <summary>
        /// Each Complete flag records a successful native load. It starts false and is reset by the
        /// matching UnLoad method.
        /// </summary>
        public static bool LoadSoliderTypeDataComplete { get; private set; }

        public static bool LoadChangeModelDataComplete { get; private set; }
       
        /// <summary>
        /// Loads only once. After a success, later calls return true without calling native code,
        /// even with different text. A failed load leaves the flag false, so the next call tries
        /// again. Example: a first call that fails returns false, a second that succeeds returns
        /// true, and a third skips native code and returns true.
        /// </summary>
        public static bool LoadSoliderTypeData(string text, int size)
        {
            if (!LoadSoliderTypeDataComplete)
            {
                LoadSoliderTypeDataComplete = NativeLoadSoldierTypeData(text, size);
            }
            return LoadSoliderTypeDataComplete;
        }

        /// <summary>
        /// Same load-once rule as LoadSoliderTypeData, applied to the change-model table.
        /// </summary>
        public static bool LoadChangeModelData(string text, int size)
        {
            if (!LoadChangeModelDataComplete)
            {
                LoadChangeModelDataComplete = NativeLoadChangeModelData(text, size);
            }
            return LoadChangeModelDataComplete;
        }

        /// <summary>
        /// Clears the flag and then destroys the native table, and it calls the destroy even when
        /// nothing was loaded.
        /// </summary>
        public static void UnLoadChangeModelData()
        {
            LoadChangeModelDataComplete = false;
            NativeChangeModelDataDestory();
        }

        public static void UnLoadSoliderTypeData()
        {
            LoadSoliderTypeDataComplete = false;
            NativeSoldierTypeDataDestory();
        }

        public static bool LoadTeamActorNumDataComplete { get; private set; }

        /// <summary>
        /// Same load-once rule, applied to the team actor count table.
        /// </summary>
        public static bool LoadTeamActorNumData(string text, int size)
        {
            if (!LoadTeamActorNumDataComplete)
            {
                LoadTeamActorNumDataComplete = NativeLoadTeamActorNumData(text, size);
            }
            return LoadTeamActorNumDataComplete;
        }

        public static void UnLoadTeamActorNumData()
        {
            LoadTeamActorNumDataComplete = false;
            NativeTeamActorNumDataDestory();
        }

        public static bool LoadFormationDataComplete { get; private set; }

        /// <summary>
        /// Same load-once rule for formation data. Reloading different text requires
        /// UnLoadFormationData first.
        /// </summary>
        public static bool LoadFormationData(string data, int size)
        {
            if (!LoadFormationDataComplete)
            {
                LoadFormationDataComplete = NativeLoadFormationData(data, size);
            }
            return LoadFormationDataComplete;
        }

        public static void UnLoadFormationData()
        {
            LoadFormationDataComplete = false;
            NativeFormationDataDestory();
        }

        public static bool LoadSkillEffectConditionInfoComplete { get; private set; }

        /// <summary>
        /// Same load-once rule for skill effect condition info, released by
        /// UnLoadSkillEffectConditionInfo.
        /// </summary>
        public static bool LoadSkillEffectConditionInfo(string data, int size)
        {
            if (!LoadSkillEffectConditionInfoComplete)
            {
                LoadSkillEffectConditionInfoComplete = NativeLoadSkillEffectConditionInfo(data, size);
            }
            return LoadSkillEffectConditionInfoComplete;
        }

        public static void UnLoadSkillEffectConditionInfo()
        {
            LoadSkillEffectConditionInfoComplete = false;
            NativeSkillEffectConditionInfoDestory();
        }

        public static bool LoadSkillDataComplete { get; private set; }

        /// <summary>
        /// Same load-once rule for skill data. The flag is shared with UnLoadSkillData and
        /// UnLoadBattleData.
        /// </summary>
        public static bool LoadSkillData(string data, int size)
        {
            if (!LoadSkillDataComplete)
            {
                LoadSkillDataComplete = NativeLoadSkillData(data, size);
            }
            return LoadSkillDataComplete;
        }

        public static void UnLoadSkillData()
        {
            LoadSkillDataComplete = false;
            NativeSkillDataDestory();
        }

        public static bool LoadSkillConditionDataComplete { get; private set; }

        public static bool LoadSkillConditionData(string data, int size)
        {
            if (!LoadSkillConditionDataComplete)
            {
                LoadSkillConditionDataComplete = NativeLoadSkillConditionData(data, size);
            }
            return LoadSkillConditionDataComplete;
        }

        public static void UnLoadSkillConditionData()
        {
            LoadSkillConditionDataComplete = false;
            NativeSkillConditionDataDestory();
        }

        public static bool LoadSkillEffectDataComplete { get; private set; }

        public static bool LoadSkillEffectData(string data, int size)
        {
            if (!LoadSkillEffectDataComplete)
            {
                LoadSkillEffectDataComplete = NativeLoadSkillEffectData(data, size);
            }
            return LoadSkillEffectDataComplete;
        }

        public static void UnLoadSkillEffectData()
        {
            LoadSkillEffectDataComplete = false;
            NativeSkillEffectDataDestory();
        }

        public static bool LoadSkillEffectClassifyInfoComplete { get; private set; }

        public static bool LoadSkillEffectClassifyInfo(string data, int size)
        {
            if (!LoadSkillEffectClassifyInfoComplete)
            {
                LoadSkillEffectClassifyInfoComplete = NativeLoadSkillEffectClassifyInfo(data, size);
            }
            return LoadSkillEffectClassifyInfoComplete;
        }

        public static void UnLoadSkillEffectClassifyInfo()
        {
            LoadSkillEffectClassifyInfoComplete = false;
            NativeSkillEffectClassifyInfoDestory();
        }

        public static bool LoadBattleConfigDataComplete { get; private set; }

        /// <summary>
        /// Same load-once rule for battle config data. After a success, repeated calls return true
        /// without reading text.
        /// </summary>
        public static bool LoadBattleConfigData(string data, int size)
        {
            if (!LoadBattleConfigDataComplete)
            {
                LoadBattleConfigDataComplete = NativeLoadBattleConfigData(data, size);
            }
            return LoadBattleConfigDataComplete;
        }

        public static void UnLoadBattleConfigData()
        {
            LoadBattleConfigDataComplete = false;
            NativeBattleConfigDataDestory();
        }
        #endregion

        #region BattleConfig
        /// <summary>
        /// Exceptions from the native call, such as a missing library or entry point, are caught.
        /// They are logged as a warning together with the path, so InitNative keeps going.
        /// </summary>
        public static void SetBattleLogPath(string logpath)
        {
            try
            {
                NativeSetBattleLogPath(logpath);
            }
            catch (System.Exception e)
            {
                LogHelper.LogWarning("NativeToolsEx::SetBattleLogPath Exception = ", e.Message, " logpath = ", logpath);
            }
        }

        /// <summary>
        /// Has no exception guard, so a missing native entry here reaches the caller.
        /// </summary>
        public static void SetBattleLogEnable(bool enable)
        {
            NativeSetBattleLogEnable(enable);
        }
        #endregion

        #region Battle
        /// <summary>
        /// battle must be a handle from CrateBattleWar or CreateBattleBackgroundWar. The native
        /// init result is returned unchanged.
        /// </summary>
        public static bool BattleWarInit(System.IntPtr battle, string attackerJson, string defendJson)
        {
            return NativeBattleInitByJson(battle, attackerJson, defendJson);
        }

        /// <summary>
        /// Arguments arrive as randomSeed, terrain and are passed on as terrain, randomSeed. The
        /// new battle receives clientDebugParam at once, and the caller keeps the handle for the
        /// later battle calls and BattleDestroy.
        /// </summary>
        public static System.IntPtr CrateBattleWar(byte[] data, uint randomSeed, uint terrain, string reportId)
        {
            IntPtr result = NativeCrateBattle(data, terrain, randomSeed, reportId);
            NativeSetDebugParam(result, ref clientDebugParam);
            return result;
        }

        /// <summary>
        /// Same argument reordering as CrateBattleWar, but no debug parameters are sent to this
        /// battle.
        /// </summary>
        public static System.IntPtr CreateBattleBackgroundWar(byte[] data, uint randomSeed, uint terrain, string reportId)
        {
            return NativeCrateBackgroundBattle(data, terrain, randomSeed, reportId);
        }

        /// <summary>
        /// Only triggers the native stage; its returned pointer is dropped.
        /// </summary>
        public static void BattlePassiveSkillStage(System.IntPtr battle)
        {
            NativeBattlePassiveSkillStage(battle);
            return;
        }

        public static void BattleCommandSkillStage(System.IntPtr battle)
        {
            NativeBattleCommandSkillStage(battle);
            return;
        }

        public static int GetBattleResultInt(System.IntPtr battle)
        {
            return NativeGetBattleResultInt(battle);
        }

        /// <summary>
        /// The bounds are centred at the origin, and the Vector2 size becomes a Vector3 with z
        /// equal to 0. For example, width 100 and height 60 give extents (50, 30, 0), so x spans
        /// -50 to 50 and y spans -30 to 30.
        /// </summary>
        public static Bounds GetBattleBounds(IntPtr pBattle)
        {
            var width = NativeBattleWidth(pBattle);
            var height = NativeBattleHeight(pBattle);
            Bounds bounds = new Bounds(Vector3.zero, new Vector2(width, height));
            return bounds;
        }

        /// <summary>
        /// Returns an empty string rather than null when native code gives no pointer. Version
        /// caches whatever comes back.
        /// </summary>
        public static string GetBattleVersion()
        {
            System.IntPtr result = NativeGetVersionInfo();
            if (result != System.IntPtr.Zero)
            {
                string versionStr = Marshal.PtrToStringAnsi(result);
                return versionStr;
            }
            return string.Empty;
        }

        /// <summary>
        /// The result text is copied into a managed string. An empty string means native code
        /// returned a zero pointer.
        /// </summary>
        public static string GetBattleResult(System.IntPtr battle)
        {
            System.IntPtr result = NativeGetBattleResult(battle);
            if (result != System.IntPtr.Zero)
            {
                string battleResult = Marshal.PtrToStringAnsi(result);
                return battleResult;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same zero-to-empty rule as GetBattleResult, applied to one actor's properties.
        /// </summary>
        public static string GetActorProp(IntPtr pActor)
        {
            IntPtr result = NativeGetActorProp(pActor);
            if (result != System.IntPtr.Zero)
            {
                string propResult = Marshal.PtrToStringAnsi(result);
                return propResult;
            }
            return string.Empty;
        }

        public static string GetTeamProp(IntPtr pTeam)
        {
            return string.Empty;
        }

        public static void BattleDestroy(System.IntPtr battle)
        {
            NativeBattleDestory(battle);
        }

        /// <summary>
        /// Returns the native end flag for this battle.
        /// </summary>
        public static bool IsBattleEnd(System.IntPtr battle)
        {
            return NativeIsBattleEnd(battle);
        }

        /// <summary>
        /// deltaTime is passed through unchanged, so its unit is whatever NativeUpdate expects.
        /// </summary>
        public static void Update(System.IntPtr battle, int deltaTime)
        {
            NativeUpdate(battle, deltaTime);
        }
        #endregion

        #region 消息回调接口
        /// <summary>
        /// A duplicate id replaces the existing handler and logs a warning, so the last
        /// registration wins; for example, registering id 7 twice keeps only the second handler.
        /// </summary>
        public static void RegisterNativeActorCallBack(int messageId, ReciveNativeMessageParamsHandler func)
        {
            if (!NativeActorNotiveFuncs.ContainsKey(messageId))
            {
                NativeActorNotiveFuncs.Add(messageId, func);
            }
            else
            {
                NativeActorNotiveFuncs[messageId] = func;
                LogHelper.LogWarning("Register Native Actor CallBack is failed. please confirm unregister callback. message id = " + messageId);
            }
        }

        /// <summary>
        /// Same replace-and-warn rule as RegisterNativeActorCallBack, applied to the two-actor map.
        /// </summary>
        public static void RegisterNativeTwoActorsCallBack(int messageId, ReciveNativeTwoActorsParamsHandler func)
        {
            if (!NativeTwoActorsNotiveFuncs.ContainsKey(messageId))
            {
                NativeTwoActorsNotiveFuncs.Add(messageId, func);
            }
            else
            {
                NativeTwoActorsNotiveFuncs[messageId] = func;
                LogHelper.LogWarning("RegisterNativeTwoActorsCallBack CallBack is failed. please confirm unregister callback. message id = " + messageId);
            }
        }

        /// <summary>
        /// Looks in the actor map first and the two-actor map second. An id present in both is
        /// removed only from the actor map, so a second call is needed to clear the other map.
        /// </summary>
        public static void UnRegisterNativeActorCallBack(int messageId)
        {
            if (NativeActorNotiveFuncs.ContainsKey(messageId))
            {
                NativeActorNotiveFuncs.Remove(messageId);
            }
            else if (NativeTwoActorsNotiveFuncs.ContainsKey(messageId))
            {
                NativeTwoActorsNotiveFuncs.Remove(messageId);
            }
            else
            {
                LogHelper.LogWarning("UnRegister Native Actor CallBack is failed , message id = " + messageId);
            }
        }
        #region Team
        /// <summary>
        /// Unlike the actor version, a duplicate id keeps the existing handler, ignores func and
        /// logs a warning. Unregister first to replace a handler.
        /// </summary>
        public static void RegisterNativeTeamCallBack(int messageId, ReciveNativeMessageParamsHandler func)
        {
            if (!NativeTeamNotiveFuncs.ContainsKey(messageId))
            {
                NativeTeamNotiveFuncs.Add(messageId, func);
            }
            else
            {
                LogHelper.LogWarning("Register Native Team CallBack is failed , message id = " + messageId);
            }
        }

		/// <summary>
		/// An id that is not registered only produces a warning.
		/// </summary>
		public static void UnRegisterNativeTeamCallBack(int messageId)
        {
            if (NativeTeamNotiveFuncs.ContainsKey(messageId))
            {
                NativeTeamNotiveFuncs.Remove(messageId);
            }
            else
            {
                LogHelper.LogWarning("UnRegister Native Team CallBack is failed , message id = " + messageId);
            }
        }
        #endregion
        #endregion

        #region 战斗服函数转接
        /// <summary>
        /// The wrappers below forward a raw actor or team pointer to native code unchanged. Those
        /// pointers come from message callbacks or from GetActorTarget.
        /// </summary>
        public static int GetActorState(System.IntPtr unitPointer)
        {
            return NativeGetActorState(unitPointer);
        }

        public static int GetActorAttackType(System.IntPtr unitPointer)
        {
            return NativeGetActorAttackType(unitPointer);
        }

        /// <summary>
        /// The returned pointer is another actor handle that can be passed to these same actor
        /// wrappers.
        /// </summary>
        public static System.IntPtr GetActorTarget(System.IntPtr pActor)
        {
            return NativeGetActorTarget(pActor);
        }

		public static int GetActorAttackSpeedPercent(System.IntPtr pActor)
        {
            return NativeGetActorAttackSpeedPercent(pActor);
        }
        /// <summary>
        /// pos is filled by native code. Check the returned flag before using it.
        /// </summary>
        public static bool GetActorPos(System.IntPtr unitPointer, ref ActorPos pos)
        {
            return NativeGetActorPos(unitPointer, ref pos);
        }

        public static int GetSubSoldierType(System.IntPtr m_pActor)
        {
            return NativeGetSubSoldierType(m_pActor);
        }

        public static int GetSoldierType(System.IntPtr m_pActor)
        {
            return NativeGetSoldierType(m_pActor);
        }

        public static int GetTeamSoldierCount(System.IntPtr m_pTeam)
        {
            return NativeGetTeamSoldierCount(m_pTeam);
        }

        public static int GetActorID(System.IntPtr pActor)
        {
            return NativeGetActorID(pActor);
        }

        public static float GetActorRadius(System.IntPtr pActor)
        {
            return NativeGetActorRadius(pActor);
        }

		public static float GetActorCollisionRadius(System.IntPtr pActor)
        {
            return NativeGetActorCollisionRadius(pActor);
        }

        /// <summary>
        /// Same ref and flag contract as GetActorPos; the velocity travels in an ActorPos value.
        /// </summary>
        public static bool GetActorVelocity(System.IntPtr pActor, ref ActorPos velocity)
        {
            return NativeGetActorVelocity(pActor, ref velocity);
        }

        /// <summary>
        /// Returns the native army type of the actor, exposed under the name camp. GetTeamCamp does
        /// the same for a team pointer.
        /// </summary>
        public static int GetActorCamp(System.IntPtr pActor)
        {
            return NativeGetArmyTypeByActor(pActor);
        }

        public static int GetActorTeamID(System.IntPtr pActor)
        {
            return NativeGetActorTeamID(pActor);
        }

        public static int GetTeamCamp(System.IntPtr pTeam)
        {
            return NativeGetArmyTypeByTeam(pTeam);
        }

        /// <summary>
        /// Same ref and flag contract as GetActorPos, applied to a team pointer.
        /// </summary>
        public static bool GetTeamPos(System.IntPtr pTeam, ref ActorPos position)
        {
            return NativeGetTeamPos(pTeam, ref position);
        }

        public static int GetTeamID(System.IntPtr pTeam)
        {
            return NativeGetTeamID(pTeam);
        }

        public static int GetArmyPos(System.IntPtr pTeam)
        {
            return NativeGetArmyPos(pTeam);
        }

        public static int GetTeamState(System.IntPtr pTeam)
        {
            return NativeGetTeamState(pTeam);
        }
        #endregion
    }
}

/*
 * Drives the pub interaction panel and stores per-card chat data on disk. Panel clicks either open
 * other UI services or are sent to the server as the pub custom message. Server pub replies
 * carrying a success flag pass dice results back to the panel. Each card's local file holds one
 * starting Int32 followed by Int32 key/value pairs: LoadPubChatFile reads them into a
 * PubInterChatRandomRecode, and SavePubChatFile writes a new file or appends pairs to an existing
 * one. The public update methods call the panel directly and need the service started.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using System.IO;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using System.Text;
using System.Collections.Generic;
using Civilization.GameLogic.Net;
using Civilization.Core.Event;

namespace Civilization.GameLogic.Service
{
    public class PubInterActPanelService : BaseService
    {
        /// <summary>
        /// Kinds of hero cards, compared with HeroInfo.ItemType: the hero itself, and its upgrade
        /// card counted among the owned materials.
        /// </summary>
        public enum ItemType
        {
            Hero = HeroSerializer.Card_Type.HeroCard,
            Arms = HeroSerializer.Card_Type.HeroUp,
        }

        public enum InterActResult
        {
            STAY,
            LEAVE,
            GET,
        }

        /// <summary>
        /// Contents of one card's local chat file. beginConversationRandom stays -1 and randomDic
        /// stays empty when no readable file exists.
        /// </summary>
        public class PubInterChatRandomRecode
        {
            public string strCardConfig = string.Empty;
            public int beginConversationRandom = -1;
            public Dictionary<int, int> randomDic = new Dictionary<int, int>();
        }

        /// <summary>
        /// Chat line that also records its interaction type and the recruit interaction state,
        /// defaulting to type 0 and the NONE state.
        /// </summary>
        public class PubInterChat : FakeChatData
        {
            public int nInteractType;
            public PubRecruitPanelService.INTERACT_STATE interState;

            public PubInterChat(string c, bool l, int cardIndex, int interactType = 0, PubRecruitPanelService.INTERACT_STATE inteState = PubRecruitPanelService.INTERACT_STATE.PUB_INTERACT_STATUS_NONE, bool frameStyle = false)
                    : base(c, l, cardIndex, frameStyle)
            {
                this.nInteractType = interactType;
                this.interState = inteState;
            }
        }

        /// <summary>
        /// Either wraps real interaction info and whether it is in the pack, or marks a miss with
        /// its text. The two constructors fill separate fields, and both default bEnoughMoney to
        /// true.
        /// </summary>
        public class InteractiveTypeInfoAdv
        {
            public InteractiveTypeInfo mInfo = null;
            public InteractiveTypeInfo mSubInter = null;
            public bool bInPack;
            public bool bMiss;
            public string strMissContent;
            public bool bEnoughMoney;
            public InteractiveTypeInfoAdv(InteractiveTypeInfo TypeInfo, bool bInPack, bool benoughMoney = true)
            {
                this.mInfo = TypeInfo;
                this.bInPack = bInPack;
                this.bEnoughMoney = benoughMoney;
            }
            public InteractiveTypeInfoAdv(bool miss, string missRandom, bool benoughMoney = true)
            {
                this.bMiss = miss;
                this.strMissContent = missRandom;
                this.bEnoughMoney = benoughMoney;
            }
        }

        public class PubInteract
        {
            public int interId;
            public string cardID = string.Empty;

            public PubRecruitPanelService.TASK_TYPE taskType;
            public int taskId;

            public PubRecruitPanelService.INTERACT_STATE state;

            public int favor;

            public int cardAmount;

            public CapitalType capitalType;
            public int capitalAmount;
        }

        /// <summary>
        /// Non-null only between Start and Stop. OnPubMsgHandler checks it, while UpdateInteract
        /// and UpdateChat use it unchecked.
        /// </summary>
        PubInterActPanel mPanel;

        public PubInterActPanelService() : base()
        {

        }


        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers four panel listeners and the pub server callback. Stop removes the same four
        /// listeners and the callback before hiding the panel.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<PubInterActPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(PubInterActPanel.ON_CLICK_CHECK, OnClickCheck);
                mPanel.AddEventListener(PubInterActPanel.ON_CLICK_INTERACT, OnSendCustomMsgPub);
                mPanel.AddEventListener(PubInterActPanel.ON_CLICK_SOLDIER, OnClickSolderHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PUB, OnPubMsgHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the hero soldier info service with the panel's event data unchanged; events that
        /// are not UIEvent are ignored.
        /// </summary>
        void OnClickSolderHandler(BubbleEventBase bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (null != uEvent)
            {
                API.UIService.Open<HeroSoldierInfoPanelService>(uEvent.data);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PUB, OnPubMsgHandler);
                mPanel.RemoveEventListener(PubInterActPanel.ON_CLICK_CHECK, OnClickCheck);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(PubInterActPanel.ON_CLICK_INTERACT, OnSendCustomMsgPub);
                mPanel.RemoveEventListener(PubInterActPanel.ON_CLICK_SOLDIER, OnClickSolderHandler);
                Helper.GUI.HidePanel<PubInterActPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<PubInterActPanel>();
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

        /// <summary>
        /// Reads a card's chat file from the local pub folder: one Int32 header, then up to 1000
        /// Int32 key/value pairs. A later pair overwrites an earlier one with the same key. A null
        /// or empty card config, a missing file or an empty file returns the defaults.
        /// </summary>
        public PubInterChatRandomRecode LoadPubChatFile(string strCardConfig)
        {
            PubInterChatRandomRecode info = new PubInterChatRandomRecode();
            info.strCardConfig = strCardConfig;
            if (string.IsNullOrEmpty(strCardConfig))
            {
                LogHelper.LogError("strCardConfig is NULL at CreatePubChatFile");
                return info;
            }
            string localCustomPath = LocalPathDefine.mLocalPubPath + strCardConfig;
            if (!File.Exists(localCustomPath))
                return info;
            using (FileStream fs = new FileStream(localCustomPath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    if (fs.Length == 0)
                    {
                        fs.Close();
                        fs.Dispose();
                        return info;
                    }
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        info.beginConversationRandom = br.ReadInt32();
                        // A file with fewer than 1000 pairs ends this loop with
                        // EndOfStreamException, caught below: the pairs read so far are kept and
                        // only a warning is logged. Pairs past the 1000th are not read.
                        for (int i = 0; i < 1000; ++i)
                        {
                            int nPopTime = br.ReadInt32();
                            int nMaxTime = br.ReadInt32();
                            if (info.randomDic.ContainsKey(nPopTime))
                            {
                                info.randomDic[nPopTime] = nMaxTime;
                            }
                            else
                            {
                                info.randomDic.Add(nPopTime, nMaxTime);
                            }
                        }
                        br.Close();
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (System.IO.EndOfStreamException)
                {
                    LogHelper.LogWarning("read to end");
                }
                catch (System.IO.IOException e)
                {
                    LogHelper.LogError(e.Message.ToString());
                    DeletePubChatFile(strCardConfig);
                }
            }
            return info;
        }

        /// <summary>
        /// A new file gets the header and every pair; an existing file gets only the pairs
        /// appended, leaving its first header in place. Because the loader lets later pairs win,
        /// appended values replace earlier ones for the same key. For example, a file holding
        /// header 5 and pair (1, 3), saved with {1: 4}, loads as header 5 with key 1 mapped to 4.
        /// </summary>
        public void SavePubChatFile(PubInterChatRandomRecode data)
        {
            if (string.IsNullOrEmpty(data.strCardConfig))
            {
                LogHelper.LogError("strCardConfig is NULL at CreatePubChatFile");
                return;
            }
            //保证目录存在
            if (!Directory.Exists(LocalPathDefine.mLocalPubPath))
            {
                Directory.CreateDirectory(LocalPathDefine.mLocalPubPath);
            }

            string localCustomPath = LocalPathDefine.mLocalPubPath + data.strCardConfig;
            if (!File.Exists(localCustomPath))
            {
                CreatePubChatFile(data, localCustomPath, FileMode.OpenOrCreate);//创建新文件
            }
            else
            {
                CreatePubChatFile(data, localCustomPath, FileMode.Append);
            }
        }

        public void DeletePubChatFile(string strCardConfig)
        {
            string localCustomPath = LocalPathDefine.mLocalPubPath + strCardConfig;
            if (File.Exists(localCustomPath))
                File.Delete(localCustomPath);
        }
        /// <summary>
        /// BinaryWriter writes each int as 4 little-endian bytes, matching ReadInt32 in the loader.
        /// The UTF8 encoding affects only strings, and none are written. IO errors are logged, not
        /// rethrown.
        /// </summary>
        private void CreatePubChatFile(PubInterChatRandomRecode fdata, string path, FileMode mode)
        {
            using (FileStream fs = new FileStream(path, mode, FileAccess.Write))
            {
                try
                {
                    using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
                    {
                        try
                        {
                            if (mode == FileMode.Append)
                            {
                                foreach (var kv in fdata.randomDic)
                                {
                                    bw.Write(kv.Key);
                                    bw.Write(kv.Value);
                                }
                            }
                            else
                            {
                                bw.Write(fdata.beginConversationRandom);
                                foreach (var kv in fdata.randomDic)
                                {
                                    bw.Write(kv.Key);
                                    bw.Write(kv.Value);
                                }
                            }
                            bw.Close();
                        }
                        catch (System.IO.IOException e)
                        {
                            LogHelper.LogError(e.Message.ToString());
                        }
                    }
                    fs.Close();
                    fs.Dispose();
                }
                catch (System.IO.IOException e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }
            }
        }

        /// <summary>
        /// The first new record is replaced by the loader's result. Every return path of the loader
        /// yields a record, so callers get a fresh, non-null record each time.
        /// </summary>
        public PubInterChatRandomRecode GetSecretList(string strCardConfig)
        {
            PubInterChatRandomRecode info = new PubInterChatRandomRecode();
            info = LoadPubChatFile(strCardConfig);
            return info;
        }

        public void SaveSecretList(PubInterChatRandomRecode data)
        {
            SavePubChatFile(data);
        }

        /// <summary>
        /// Ignores replies while no panel is shown. The state is read from index 2; states 0 and 7
        /// both go to OnInterActResult, and other states are dropped.
        /// </summary>
        void OnPubMsgHandler(VarStore args)
        {
            if (null == mPanel)
            {
                return;
            }
            int nPos = 2;
            int state = args.GetInt(nPos++);

            switch (state)
            {
                case 0:
                    OnInterActResult(args);
                    break;
                case 7:
                    OnInterActResult(args);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads from index 3, just past the state: first a success flag. Only when it equals 1 are
        /// the two dice values and a dice count read from the next three indices and passed to the
        /// panel. For example, a store whose indices 2 to 6 hold 7, 1, 3, 5, 2 gives DiceA 3, DiceB
        /// 5 and diceNum 2.
        /// </summary>
        void OnInterActResult(VarStore args)
        {
            int nPos = 3;
            int bSucess = args.GetInt(nPos++);

            if (bSucess == 1)
            {
                int DiceA = args.GetInt(nPos++);
                int DiceB = args.GetInt(nPos++);
                int diceNum = args.GetInt(nPos++);
                mPanel.OnInterActResult(DiceA, DiceB, diceNum);
            }
        }

        /// <summary>
        /// Forwards the panel's data store unchanged as the pub client message; the panel builds
        /// the whole payload.
        /// </summary>
        void OnSendCustomMsgPub(BubbleEventBase bEvent)
        {
            //公共服务协议都走 GlobalNetDefine.CUSTOM.PUB_INTERACT = 107
            UIEvent uEvent = bEvent as UIEvent;
            if (null != uEvent)
            {
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PUB, uEvent.data);
            }
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<PubInterActPanelService>();
        }

        /// <summary>
        /// The object at index 0 must be a General. Card type 0 opens the new hero card info
        /// service, and any other type opens the hero card material service; both receive the full
        /// event data.
        /// </summary>
        void OnClickCheck(BubbleEventBase bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (null != uEvent)
            {
                General general = uEvent.data.GetObject(0) as General;
                if (null != general)
                {
                    if (0 == (int)general.nCardType)
                    {
                        API.UIService.Open<NewHeroCardInfoPanelSvr>(uEvent.data);
                    }
                    else
                    {
                        API.UIService.Open<HeroCardMaterialPanelService>(uEvent.data);
                    }   
                }
            }
        }

        /// <summary>
        /// Both forwarders call the panel directly, so they work only while the service is started.
        /// </summary>
        public void UpdateInteract()
        {
            mPanel.UpdateInteract();
        }

        public void UpdateChat(int favor, PubRecruitPanelService.CARD_MISS_TYPE missType = PubRecruitPanelService.CARD_MISS_TYPE.NONE)
        {
            mPanel.UpdateChat(favor, missType);
        }
    }
}

/*
 * Shows one ServerInfo as a row of the server list: its name, a state icon and a badge for
 * recommended or new servers. SetData caches the ServerInfo, then paints the icon through SetState
 * and the badge through SetServerStyle. A click on "bg" dispatches a BubbleEvent with id 2001
 * carrying the cached ServerInfo. SetState is static and takes the image as an argument, so it can
 * paint any CImage.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class ChooseServerLoopScrollItem : ScrollCellBase
    {
        public CText mTextServerName;
        public CImage mImageState;
        public CRawImage mImageNew;
        public Button mBtnServer;
        /// <summary>
        /// The server this cell shows; SetData sets it, and a click sends it as the event payload.
        /// </summary>
        public ServerInfo mItem;

        public const int ChooseServerPanel_ServerItem = 2001;

        public override void Init()
        {           
            mTextServerName = GetChild<CText>("name");
            mImageState = GetChild<CImage>("busystate");
            mBtnServer = GetChild<Button>("bg");
            mImageNew = GetChild<CRawImage>("newtitle");
            mBtnServer.onClick.AddListener(OnClickServer);
            
        }
        void OnClickServer()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mItem);
            BubbleEvent e = new BubbleEvent(ChooseServerPanel_ServerItem,store); 
            DispatchEvent(e);
        }
        public override void Destroy()
        {
            base.Destroy();
            mTextServerName = null;
            mItem = null;
            if(mBtnServer != null)
            {
                mBtnServer.onClick.RemoveListener(OnClickServer);
                mBtnServer = null;
            }
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // mItem is overwritten even when the value is not a ServerInfo. In that case the name
            // and images keep their old values, but a click sends null.
            mItem = value as ServerInfo;
            if(mItem == null)
            {
                return;
            }
            mTextServerName.text = mItem.Name;
            
            SetState(mImageState, mItem.State);
            SetServerStyle(mItem);
        }

        /// <summary>
        /// Maps each known ServerState to a sprite; any other value only logs a warning and leaves
        /// the image's current sprite.
        /// </summary>
        public static void SetState(CImage fImageState, ServerState fServerState)
        {
            switch (fServerState)
            {
                case ServerState.weihu: // 维护
                    fImageState.ChangeSprite("UI_login_weihu");     
                    break;
                case ServerState.Youliang: // 流畅
                    fImageState.ChangeSprite("UI_login_liuchang");                              
                    break;
                case ServerState.Fanmang: // 繁忙
                    fImageState.ChangeSprite("UI_login_fang");
                    break;
                case ServerState.Yongji: // 火爆
                    fImageState.ChangeSprite("UI_login_huobao");
                    break;
                default:
                    LogHelper.LogWarning("SetState type is error!:" + fServerState);
                    break;
            }
        }


        /// <summary>
        /// Recommend wins over NewServer. A server marked as both gets the "UI_login_jian" badge,
        /// one marked only NewServer gets "UI_login_xin", and any other server gets none.
        /// </summary>
        public void SetServerStyle(ServerInfo fInfo)
        {
            ServerStyle currentStatus;
            if (fInfo.Recommend == ServerStyle.Recommend) // 推荐
            {
                currentStatus = ServerStyle.Recommend;
            }
            else if (fInfo.NewService == ServerStyle.NewServer) // 新服
            {
                currentStatus = ServerStyle.NewServer;
            }
            else
            {
                currentStatus = ServerStyle.Normal;
            }

            // The badge is switched on first and hidden only for Normal, so every call sets its
            // visibility afresh instead of keeping the previous server's state.
            mImageNew.gameObject.SetActive(true);
            switch (currentStatus)
            {
                case ServerStyle.Normal:
                    mImageNew.gameObject.SetActive(false);
                    break;
                case ServerStyle.NewServer:

                    API.UITools.SetRawImage(mImageNew, ResourceDefine.LanguageTexPath, "UI_login_xin", "default", true);
                    break;
                case ServerStyle.Recommend:
                    API.UITools.SetRawImage(mImageNew, ResourceDefine.LanguageTexPath, "UI_login_jian", "default", true);
                    break;
                default:
                    LogHelper.LogWarning("SetServerStyle type is error!:" + currentStatus);
                    break;
            }            
        }
    }
}

/*
 * Runs the login screen. OnStart binds child widgets by path and sets which buttons show on each
 * platform flag, and OnShow loads saved account and server data from LoginDataManager and renders
 * the server name, state icons and version string. Entering the game goes through SureEnterGame:
 * it copies the current server and account into GameNetData and Config, then takes one route,
 * which is channel SDK login, a QQ or Steam validate string, a validate string from command-line
 * arguments, or plain name-and-password through LoginGame. Validate strings go through
 * OnSendValidateLogin, which connects to the gateway with an empty password.
 * LoginDataManager.Instance is the shared state read and written throughout, and OnDestroy removes
 * the listeners that OnStart and ShowServerList add.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using Civilization.Lanuch.SystemText;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class LoginPanel : IPanel
    {
        /// <summary>
        /// Created in OnStart only when SteamManager.Initialized is true, so it stays null on other
        /// builds. OnDestroy disposes it so the Steam callback stops calling into a destroyed
        /// panel.
        /// </summary>
        protected Steamworks.Callback<Steamworks.GetAuthSessionTicketResponse_t> m_GetAuthSessionTicketResponse;

        /// <summary>
        /// UI event ids posted through DispatchEvent. OnClickSystemSetting posts 10001, ClickNotice
        /// posts 10002 and OnClickEnterGame posts 10004; the panel does not act on them itself.
        /// </summary>
        public const int OnClickSysSetting = 10001;

        public const int OnClickNotice = 10002;

        public const int OnClickAccount = 10003;

        public const int OnClientEnterGame = 10004;

        private CText mVersion;

        private GameObject uiLogin;

        private CRawImage backTex;

        private CRawImage mLogo;

        public GameObject mChildLoginPanel;

        public Button mbtnEnterGame;

        public Button mbtnSnailAccount;

        public Button mbtnSwitchServer;

        public CText mlblServerNum;

        public CText mlblServerInfo;

        public CRawImage mServerStyleIcon;

        public CImage mServerStateIcon;
        private CButton mServerStateBtn;

        private CButton mUserContractBtn;

        private GameObject mPrivacyObj;

        /// <summary>
        /// Number of taps on the server state icon, counted inside one timer window, that forces
        /// the shown state to Youliang.
        /// </summary>
        private const int clickMaxNum = 8;
        /// <summary>
        /// Counted up by OnServerStateClickHandler and set back to 0 only when the
        /// CLICK_STATE_TIME_KEY timer handler runs.
        /// </summary>
        private int clickStateNum = 0;
        private const string CLICK_STATE_TIME_KEY = "CLICK_STATE_TIME_KEY";

        public CText mlblAccountInfo;

        public Image mspAccountSprite;

        public GameObject mChildAccountPanel;

        public CInputField minputPassword;

        public CInputField minputAccount;

        public Button mbtnSureAccount;

        private Button systemSettingBtn;

        private CButton mNoticeBtn;

        private CButton mAccountBtn;

        private CButton mRegistBtn;

        private CToggle mUserContractToggle;

        private CButton moldPrompt;

        private CText mSwitchLanguage;

        private CRawImage mNationalFlagTex;

        private Button mNationalFlagBtn;

        private GameObject mLanguageUIGo;

        private LanguageSetSubUI mLanguageSubUI;

        private CButton logoBtn;

        private Button mIntroductionBtn;

        /// <summary>
        /// Filled by SureEnterGame from the Steam session ticket before the ticket response
        /// arrives. OnGetAuthSessionTicketResponse only builds a login string when this is
        /// non-empty.
        /// </summary>
        private string SteamToken;

        private string loginModel = "UI_denglogin_01";

        private bool showweihuPrompt = true;  // 用以判断是否提示维护（如果点击过logo，就不弹出维护提示）

        public LoginPanel() : base("LoginPanel", true) { }

        public override void OnStart()
        {
            base.OnStart();
            // Widgets are looked up by path under the panel root, so renaming or moving a child in
            // the prefab leaves the field null. Most uses below check for null first.
            mVersion = GetChild(typeof(CText), "UI/Version") as CText;

            mChildLoginPanel = GetChild("UI/ChildLoginPanel");
            if (mChildLoginPanel != null)
            {
                mChildLoginPanel.SetActive(true);
            }

            GameObject go_banhao = GetChild("UI/Banhao");
            GameObject go_prompt = GetChild("UI/Tishi");
            mPrivacyObj = GetChild("UI/Privacy");
            // Steam and bInternet builds both hide the Banhao, Tishi and Privacy objects. Hiding
            // Privacy also hides the contract toggle and button bound below, but their listeners
            // are still attached.
            if (LaunchInfo.bSteam)
            {
                if (go_banhao != null)
                {
                    go_banhao.SetActive(false);
                }

                if (go_prompt != null)
                {
                    go_prompt.SetActive(false);
                }

                if (mPrivacyObj != null)
                {
                    mPrivacyObj.SetActive(false);
                }
            }
            else if (LaunchInfo.bInternet)
            {
                if (go_banhao != null)
                {
                    go_banhao.SetActive(false);
                }

                if (go_prompt != null)
                {
                    go_prompt.SetActive(false);
                }

                if (mPrivacyObj != null)
                {
                    mPrivacyObj.SetActive(false);
                }
            }

            mUserContractBtn = this.GetChild<CButton>("UI/Privacy/ContractBtn");
            if (mUserContractBtn != null)
            {
                mUserContractBtn.onClick.AddListener(OnClickUserContract);
            }

            mUserContractToggle = this.GetChild<CToggle>("UI/Privacy/Toggle");
            if (mUserContractToggle != null)
            {
                mUserContractToggle.onValueChanged.AddListener(OnUserContractToggleValueChange);
            }

            //button
            mbtnEnterGame = GetChild(typeof(Button), "UI/ChildLoginPanel/EnterGame") as Button;
            mbtnSnailAccount = GetChild(typeof(Button), "UI/ChildLoginPanel/SnailAccount") as Button;
            mbtnSwitchServer = GetChild(typeof(Button), "UI/ChildLoginPanel/SelectServer") as Button;

            mlblServerNum = GetChild(typeof(CText), "UI/ChildLoginPanel/SelectServer/ServerNum") as CText;
            mlblServerInfo = GetChild(typeof(CText), "UI/ChildLoginPanel/SelectServer/ServerInfo") as CText;
            mServerStyleIcon = this.GetChild<CRawImage>("UI/ChildLoginPanel/ServerSprite/imgNew");
            mServerStateIcon = this.GetChild<CImage>("UI/ChildLoginPanel/ServerSprite/Image");
            // Same path as mServerStateIcon, so the state icon itself is the tap target for the
            // hidden state counter.
            mServerStateBtn = this.GetChild<CButton>("UI/ChildLoginPanel/ServerSprite/Image");
            if (mServerStateBtn != null)
            {
                mServerStateBtn.onClick.AddListener(OnServerStateClickHandler);
            }

            mlblAccountInfo = GetChild(typeof(CText), "UI/ChildLoginPanel/SnailAccount/AccountInfo") as CText;
            mspAccountSprite = GetChild(typeof(Image), "UI/ChildLoginPanel/AccountSprite") as Image;
            mChildAccountPanel = GetChild("UI/ChildAccountPanel");
            minputAccount = GetChild(typeof(CInputField), "UI/ChildAccountPanel/AccountInput") as CInputField;
            // GM builds allow up to 200 characters in the account field. Any other build keeps the
            // limit set on the prefab.
            if (LaunchInfo.bGM)
            {
                minputAccount.characterLimit = 200;
            }

            minputPassword = GetChild(typeof(CInputField), "UI/ChildAccountPanel/PasswordInput") as CInputField;
            mbtnSureAccount = GetChild(typeof(Button), "UI/ChildAccountPanel/SureAccount") as Button;

            //button
            systemSettingBtn = this.GetChild<Button>("UI/Btns/btnSetting");
            if (systemSettingBtn != null)
            {
                systemSettingBtn.onClick.AddListener(OnClickSystemSetting);
            }

            mNoticeBtn = this.GetChild<CButton>("UI/Btns/btnNotice");
            if (mNoticeBtn != null)
            {
                mNoticeBtn.onClick.AddListener(this.ClickNotice);
            }

            mSwitchLanguage = this.GetChild<CText>("UI/Btns/Switch Language");
            if (mSwitchLanguage != null)
            {
                mSwitchLanguage.text = "UILordPanel028".GetUIString();
                mSwitchLanguage.gameObject.SetActive(LaunchInfo.bInternet);
            }

            mNationalFlagTex = this.GetChild<CRawImage>("UI/Btns/NationalFlagBtn/NationalFlag");
            if (mNationalFlagTex != null)
            {
                mNationalFlagTex.SetRawImage(ResourceDefine.LanguageTexPath, "NationalFlag", "default", false, null);
            }

            mNationalFlagBtn = this.GetChild<Button>("UI/Btns/NationalFlagBtn");
            if (mNationalFlagBtn != null)
            {
                // The language flag button shows only for GM or bInternet builds. Its listener is
                // added either way, so it only reacts while visible.
                if (LaunchInfo.bGM || LaunchInfo.bInternet)
                {
                    this.mNationalFlagBtn.gameObject.SetActive(true);
                }
                else
                {
                    mNationalFlagBtn.gameObject.SetActive(false); 
                }

                mNationalFlagBtn.onClick.AddListener(this.OnClickLanguageHandler);
            }
            mLanguageUIGo = GetChild("UI/ChooseLanguage");
            if (mLanguageUIGo != null)
            {
                mLanguageSubUI = new LanguageSetSubUI(mLanguageUIGo);
                mLanguageUIGo.gameObject.SetActive(false);
            }

            mAccountBtn = this.GetChild<CButton>("UI/Btns/btnAccount");
            if (mAccountBtn != null)
            {
                // bInternet builds show the account button only on iPhone or Android, and hide it
                // for one channel name. Other builds show it on iPhone or for one other channel
                // name and hide it everywhere else.
                if (LaunchInfo.bInternet)
                {
                    if (LaunchInfo.bIPhone || LaunchInfo.bAndroid)
                    {
                        if (Config.strChannelUniqueName.Equals("android_galvorio"))
                        {
                            mAccountBtn.gameObject.SetActive(false);
                        }
                        else
                        {
                            mAccountBtn.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        mAccountBtn.gameObject.SetActive(false);
                    }
                }
                else if (LaunchInfo.bIPhone)
                {
                    mAccountBtn.gameObject.SetActive(true);
                }
                else if (Config.strChannelUniqueName.Equals("android_offical"))
                {
                    mAccountBtn.gameObject.SetActive(true);
                }
                else
                {
                    mAccountBtn.gameObject.SetActive(false);
                }

                mAccountBtn.onClick.AddListener(this.ClickAccountHandler);
            }

            mRegistBtn = this.GetChild<CButton>("UI/Btns/btnRegistAccount");
            if (mRegistBtn != null)
            {
                // Registration shows only on Windows builds that are not Steam builds.
                // ClickRegistAccount chooses its address by bInternet.
                if (LaunchInfo.bWin && !LaunchInfo.bSteam)
                {
                    mRegistBtn.gameObject.SetActive(true);
                }
                else
                {
                    mRegistBtn.gameObject.SetActive(false);
                }

                mRegistBtn.onClick.AddListener(this.ClickRegistAccount);
            }

            mIntroductionBtn = this.GetChild<Button>("UI/Btns/IntroductionButton");
            if (mIntroductionBtn != null)
            {
                mIntroductionBtn.onClick.AddListener(OnClickIntraduction);

                // The introduction button is hidden outside bInternet builds, but it keeps its
                // listener.
                if (!LaunchInfo.bInternet)
                {
                    mIntroductionBtn.gameObject.SetActive(false);
                }
            }

            backTex = GetChild(typeof(CRawImage), "UI/Back") as CRawImage;

            if (mlblAccountInfo == null)
            {
                LogHelper.LogError("mlblAccountInfo null");
            }

            if (mlblServerInfo == null)
            {
                LogHelper.LogError("mlblServerInfo null");
            }

            if (mbtnEnterGame == null)
            {
                LogHelper.LogError("mbtnEnterGame null");
            }

            if (mbtnSureAccount == null)
            {
                LogHelper.LogError("mbtnSureAccount null");
            }

            if (mbtnSwitchServer == null)
            {
                LogHelper.LogError("mbtnSwitchServer null");
            }

            if (mbtnSnailAccount == null)
            {
                LogHelper.LogError("mbtnSnailAccount null");
            }

            if (mbtnEnterGame != null)
            {
                mbtnEnterGame.onClick.AddListener(OnClickEnterGame);
            }

            if (mbtnSureAccount != null)
            {
                mbtnSureAccount.onClick.AddListener(OnClickSureAccount);
            }

            if (mbtnSwitchServer != null)
            {
                mbtnSwitchServer.onClick.AddListener(OnClickSwitchServer);
            }

            if (mbtnSnailAccount != null)
            {
                mbtnSnailAccount.onClick.AddListener(OnClickSnailAccount);
            }

            // "UI/logo" is bound twice: once as logoBtn, whose click turns off the weihu message
            // box in SureEnterGame, and once as mLogo, which gets the logo texture and its native
            // size.
            logoBtn = GetChild<CButton>("UI/logo");
            if(logoBtn  != null)
            {
                logoBtn.onClick.AddListener(OnLogoClick);
            }

            // Sets the background from a local texture path built from "Local/Textures/" and
            // "LoginBackground". OnLoginBackgroud can replace it later with a loaded texture.
            API.UITools.SetRawImage(backTex, API.StringHelper.StringBuilder("Local/Textures/", "LoginBackground"));
            mLogo = GetChild<CRawImage>("UI/logo");
            if (mLogo != null)
            {
                mLogo.texture = Core.Helpers.Helper.Asset.LoadAsset<Texture>(LocalDefine.LogoPath);
                mLogo.SetNativeSize();
            }

            moldPrompt = this.GetChild<CButton>("UI/Btns/16+");
            if (moldPrompt != null)
            {
                // The "16+" button is hidden unless the language version is ChinaZh_Hans. Its
                // click listener is attached anyway.
                if (Civilization.Launch.Language.Language.LanguageVersion != Civilization.Launch.Language.Language.LanguageType.ChinaZh_Hans )
                {
                    moldPrompt.gameObject.SetActive(false);
                }

                moldPrompt.onClick.AddListener(OnOldPrompt);
            }

            // The ticket callback is registered only if Steam is initialized at the time OnStart
            // runs. A ticket requested later would then have no handler on this panel.
            if (SteamManager.Initialized)
            {
                m_GetAuthSessionTicketResponse = Steamworks.Callback<Steamworks.GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);
            }
        }

        /// <summary>
        /// Second half of the Steam route. SureEnterGame asks for a session ticket and returns, and
        /// Steam later reports the result here. On success the stored hex ticket and the user's
        /// SteamID become a validate string that is sent to the gateway. On failure a system text
        /// is shown. If SteamToken is empty or the gateway connect fails, the method ends without
        /// falling back to LoginGame.
        /// </summary>
        private void OnGetAuthSessionTicketResponse(Steamworks.GetAuthSessionTicketResponse_t pCallback)
        {
            if (pCallback.m_eResult == Steamworks.EResult.k_EResultOK)
            {
                if (!string.IsNullOrEmpty(SteamToken))
                {
                    Steamworks.CSteamID v = Steamworks.SteamUser.GetSteamID();
                    string username = v.m_SteamID.ToString();

                    // Joins a fixed prefix, the token, the SteamID and literal parts with commas.
                    // Token "AB" and SteamID "99" give "#streamnew_gmidAB,99,-1,,".
                    string validateString = API.StringHelper.StringBuilder("#streamnew_gmid", SteamToken, ","
                   , username, ","
                   , "-1", ","
                   , ",");                   

                    // The account name is set to the SteamID with an empty password before
                    // sending. OnSendValidateLogin returns false when the current user name is
                    // empty.
                    LoginDataManager.Instance.ChangeAccount(username, string.Empty);

                    //开始进行串登陆
                    if (OnSendValidateLogin(validateString))
                    {
                        return;
                    }
                }

            }
            else
            {
                API.CommonUI.ShowSystemText("SteamErrorCode002".GetUIString(), SystemType.Text);
                return;
            }

        }

        private void OnUserContractToggleValueChange(CToggle toggle)
        {
            if (toggle == null)
            {
                return;
            }

            // The agreement flag lives in LoginDataManager, not in the toggle. OnShow copies it
            // back into the toggle, and the login entry points check the flag.
            LoginDataManager.Instance.IsAgreeUserContract = toggle.isOn;
        }

        private void OnClickUserContract()
        {
            API.UIService.Open<UserContractPanelService>();
        }

        private void OnClickIntraduction()
        {
            // An empty or null Config.IntroductionUrl only logs a warning; no browser is opened.
            if (string.IsNullOrEmpty(Config.IntroductionUrl))
            {
                LogHelper.LogWarning("Introduction Url is nil!");
                return;
            }

            Helper.Sdk.Aided.OpenBrowser(Config.IntroductionUrl);
        }

        /// <summary>
        /// 服务器状态的点击响应事件
        /// </summary>
        private void OnServerStateClickHandler()
        {
            // The first tap in a window starts a 2f timer under CLICK_STATE_TIME_KEY, and later
            // taps reuse it. When the timer handler runs, the count drops back to 0, so the taps
            // must come quickly.
            if (!Core.Helpers.Helper.Timer.IsHaveTimer(CLICK_STATE_TIME_KEY))
            {
                Core.Helpers.Helper.Timer.CreateNormalTimer(CLICK_STATE_TIME_KEY, 2f, OnServerStateTimeHandler, null);
            }

            clickStateNum++;
            // Checked with == so the override fires once, on the eighth tap. The count is not
            // reset here: after the timer is destroyed, the next tap starts a new timer and a new
            // window. The forced state changes only LoginDataManager.svrState and the icon.
            if (clickStateNum == clickMaxNum)
            {
                Core.Helpers.Helper.Timer.DestroyTimer(CLICK_STATE_TIME_KEY);

                LoginDataManager.Instance.svrState = Core.Net.ServerState.Youliang;
                if (mServerStateIcon != null)
                {
                    mServerStateIcon.ChangeSprite("UI_login_liuchang");
                }
            }
        }

        /// <summary>
        /// Timer handler for CLICK_STATE_TIME_KEY. It throws away any partial tap count.
        /// </summary>
        private void OnServerStateTimeHandler(VarStore varStore)
        {
            clickStateNum = 0;
        }

        /// <summary>
        /// Renders the saved server from LoginDataManager: a number label, an info label, a style
        /// icon and a state icon. With no last server name it clears the labels and hides both
        /// icons.
        /// </summary>
        private void FreshServerUI()
        {
            if (!string.IsNullOrEmpty(LoginDataManager.Instance.strLastLoginSvrName))
            {
                // Splits on single spaces. "S7 Alpha" gives number "S7" and info "Alpha". "S7
                // Alpha Beta" also uses only the first two parts. A single token "Alpha" goes to
                // the info label and leaves the number empty.
                string[] sName = LoginDataManager.Instance.strLastLoginSvrName.Split(' ');
                // The two-part branch also needs mlblServerNum; if it is null, neither branch runs
                // and the labels keep their old text. In the weihu state the info text gets
                // "[...]" with the localized marker added, and the labels turn gray.
                if (sName.Length >= 2 && mlblServerNum != null)
                {
                    mlblServerNum.text = sName[0];
                    if (LoginDataManager.Instance.svrState == Core.Net.ServerState.weihu)
                    {
                        mlblServerInfo.text = API.StringHelper.StringBuilder(sName[1], "[", "uilogin_weihu".GetUIString(), "]");
                        mlblServerInfo.color = Color.gray;
                        mlblServerNum.color = Color.gray;
                    }
                    else
                    {
                        mlblServerInfo.text = sName[1];

                        mlblServerNum.color = Color.white;
                        mlblServerInfo.color = Color.white;
                    }
                }
                else if (sName.Length == 1)
                {
                    mlblServerNum.text = string.Empty;
                    if (LoginDataManager.Instance.svrState == Core.Net.ServerState.weihu)
                    {
                        mlblServerInfo.text = API.StringHelper.StringBuilder(sName[0], "[", "uilogin_weihu".GetUIString(), "]");
                        mlblServerInfo.color = Color.gray;
                    }
                    else
                    {
                        mlblServerInfo.text = sName[0];
                        mlblServerInfo.color = Color.white;
                    }
                }

                // 服务器类型
                if (mServerStyleIcon != null)
                {
                    // The icon is turned on first, then hidden again for Normal or any unlisted
                    // style, so only NewServer and Recommend show a texture.
                    mServerStyleIcon.gameObject.SetActive(true);
                    switch (LoginDataManager.Instance.newSvrStyle)
                    {
                        case Core.Net.ServerStyle.Normal:
                            mServerStyleIcon.gameObject.SetActive(false);
                            break;
                        case Core.Net.ServerStyle.NewServer:
                            mServerStyleIcon.SetRawImage(ResourceDefine.LanguageTexPath, "UI_login_xin", "default", true, null);
                            break;
                        case Core.Net.ServerStyle.Recommend:
                            mServerStyleIcon.SetRawImage(ResourceDefine.LanguageTexPath, "UI_login_jian", "default", true, null);
                            break;
                        default:
                            mServerStyleIcon.gameObject.SetActive(false);
                            break;
                    }
                }

                // 服务器状态
                if (mServerStateIcon != null)
                {
                    mServerStateIcon.gameObject.SetActive(true);

                    // Any state not listed falls back to the weihu sprite, the same as weihu
                    // itself.
                    switch (LoginDataManager.Instance.svrState)
                    {
                        case Core.Net.ServerState.Fanmang:
                            mServerStateIcon.ChangeSprite("UI_login_fang");
                            break;
                        case Core.Net.ServerState.weihu:
                            mServerStateIcon.ChangeSprite("UI_login_weihu");
                            break;
                        case Core.Net.ServerState.Yongji:
                            mServerStateIcon.ChangeSprite("UI_login_huobao");
                            break;
                        case Core.Net.ServerState.Youliang:
                            mServerStateIcon.ChangeSprite("UI_login_liuchang");
                            break;
                        default:
                            mServerStateIcon.ChangeSprite("UI_login_weihu");
                            break;
                    }
                }
            }
            else
            {
                // The no-server case checks each widget for null on its own before clearing it.
                if (mlblServerNum != null)
                {
                    mlblServerNum.text = string.Empty;
                }

                if (mlblServerInfo != null)
                {
                    mlblServerInfo.text = string.Empty;
                }

                if (mServerStyleIcon != null)
                {
                    mServerStyleIcon.gameObject.SetActive(false);
                }

                if (mServerStateIcon != null)
                {
                    mServerStateIcon.gameObject.SetActive(false);
                }
            }
        }

        private void ClickNotice()
        {
            this.DispatchEvent(new UIEvent(OnClickNotice));
        }

        private void OnClickSystemSetting()
        {
            this.DispatchEvent(new UIEvent(OnClickSysSetting));
        }

        private void OnClickLanguageHandler()
        {
            if (null != mLanguageSubUI)
            {
                mLanguageSubUI.Open();
            }
        }

        private void ClickRegistAccount()
        {
            // bInternet builds open one fixed registration page and other builds open another,
            // through Application.OpenURL.
            if (LaunchInfo.bInternet)
            {
                UnityEngine.Application.OpenURL("https://games.studio.example/reg.html?from=https://portal.studio.example/");
            }
            else
            {
                UnityEngine.Application.OpenURL("https://www.studio.example/account/register/index.html");
            }
        }

        /// <summary>
        /// Channel account switch. The connection is reset first, and an exception there is only
        /// logged so the flow goes on. Then the user must have agreed to the contract.
        /// GetAccAndPassword is registered as the channel login callback before the switch request
        /// is made, so a successful channel login comes back through it.
        /// </summary>
        private void ClickAccountHandler()
        {
            //清理连接状态
            try
            {
                API.Connect.Reset();
            }
            catch (Exception err)
            {
                LogHelper.LogError(err.ToString());
            }

            if (!LoginDataManager.Instance.IsAgreeUserContract)
            {
                API.CommonUI.ShowMsgBox("UI_Privacy03".GetUIString(), MessageBoxType.OK);
                return;
            }

            Config.serverId = LoginDataManager.Instance.strCurrentSvrID;
            Helper.Sdk.Login.setChannelLoginCallback(GetAccAndPassword);
            Helper.Sdk.Login.ChannelSwitchAccount(Config.serverId, OnSwitchAccountCallBack);
        }

        /// <summary>
        /// Asset-load callback. A GameObject asset is instantiated at the origin and kept in
        /// uiLogin, which OnDestroy destroys. Any other asset type is ignored.
        /// </summary>
        public void OnLoginModel(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject oGameObject = oAsset as GameObject;
            if (oGameObject != null)
            {
                uiLogin = Core.Helpers.Helper.Asset.Instantiate(oGameObject, Vector3.zero, Quaternion.identity) as GameObject;
            }
        }

        /// <summary>
        /// Asset-load callback for the background. A texture goes onto backTex. If backTex is
        /// missing, the loaded texture is destroyed instead of being kept.
        /// </summary>
        public void OnLoginBackgroud(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            Texture texture = oAsset as Texture;
            if (texture == null)
            {
                Core.Helpers.Helper.Asset.Destroy(texture);
            }
            else
            {
                if (backTex != null)
                {
                    backTex.texture = texture;
                }
                else
                {
                    Core.Helpers.Helper.Asset.Destroy(texture);
                }
            }
        }

        /// <summary>
        /// Public entry that asks LoginDataManager to update its server state and then redraws the
        /// server widgets. A missing manager is logged and nothing else happens.
        /// </summary>
        public void UpdateServerState()
        {
            if (LoginDataManager.Instance == null)
            {
                LogHelper.LogError("LoginDataManager is nil!");
                return;
            }

            LoginDataManager.Instance.UpdateServerState();
            FreshServerUI();
        }

        /// <summary>
        /// Called from OnShow. It reloads cookie data, closes the account sub-panel, redraws the
        /// server and account widgets, and rebuilds the version label.
        /// </summary>
        private void UpdateServer()
        {
            if (LoginDataManager.Instance == null)
            {
                LogHelper.LogError("LoginDataManager is nil!");
                return;
            }

            LoginDataManager.Instance.LoadCookieInfo();
            ShowSwitchAccount(false);
            FreshServerUI();

            mlblAccountInfo.text = LoginDataManager.Instance.strCurrentUserName;
            // ANYSDK, QQ and Steam builds hide the account sprite and the SnailAccount button,
            // because those routes do not use the typed name and password.
            mspAccountSprite.gameObject.SetActive(!(LaunchInfo.bANYSDK || LaunchInfo.bQQ || LaunchInfo.bSteam));
            mbtnSnailAccount.gameObject.SetActive(!(LaunchInfo.bANYSDK || LaunchInfo.bQQ || LaunchInfo.bSteam));

            if (mVersion != null)
            {
                // Parts are joined with "." after the localized prefix. Empty launch or game-logic
                // versions become "0", and a bundle version that is empty or "0" falls back to
                // LocalAssetVersion. For example, InstallationVersion "I", useLibState cast to 2,
                // empty LaunchLibVersion, GameLogicLibVersion "G", bundle "0", LocalAssetVersion
                // "L" and an AddressId starting "Qa" give prefix + "I.2.0.G.L.QA".
                string strVerText = "UI340017".GetUIString();

                strVerText = API.StringHelper.StringBuilder(strVerText, Config.InstallationVersion);  //1

                strVerText = API.StringHelper.StringBuilder(strVerText, ".", ((int)LaunchInfo.useLibState).ToString());   //2

                if (!string.IsNullOrEmpty(LaunchInfo.LaunchLibVersion))   //3
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", LaunchInfo.LaunchLibVersion);
                }
                else
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", "0");
                }
                if (!string.IsNullOrEmpty(LaunchInfo.GameLogicLibVersion))   //4
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", LaunchInfo.GameLogicLibVersion);
                }
                else
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", "0");
                }
                if (!string.IsNullOrEmpty(BundleHelper.Version) && BundleHelper.Version != "0")  //5
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", BundleHelper.Version);
                }
                else
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", LaunchInfo.LocalAssetVersion);
                }
                // Only one tag is added, checked in order: Dev, then Qa, then bInnerPack.
                if (Config.AddressId.StartsWith("Dev"))     //6
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", "DEV");
                }
                else if(Config.AddressId.StartsWith("Qa"))
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", "QA");
                }
                else if(LaunchInfo.bInnerPack)
                {
                    strVerText = API.StringHelper.StringBuilder(strVerText, ".", "INNER");
                }

                mVersion.text = strVerText;
            }
        }

        /// <summary>
        /// UpdateServer runs before the toggle is set, so the widgets show the cookie data that
        /// LoadCookieInfo just loaded.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            UpdateServer();
            mUserContractToggle.isOn = LoginDataManager.Instance.IsAgreeUserContract;
        }

        /// <summary>
        /// Closes any connect wait panel this screen opened and destroys the "LoginServerStateData"
        /// timer and the tap-count timer, so neither handler runs while the panel is hidden.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
            API.CommonUI.CloseWaitPanel();

            Core.Helpers.Helper.Timer.DestroyTimer("LoginServerStateData");
            Core.Helpers.Helper.Timer.DestroyTimer(LoginPanel.CLICK_STATE_TIME_KEY);  // 关闭页面时 清除登录界面服务器状态点击的计时器
        }

        /// <summary>
        /// Channel SDK login callback, used by ClickAccountHandler, SureEnterGame on ANYSDK and the
        /// iPhone path of OnClickSureAccount. It needs a non-empty result and uin. Result "2" goes
        /// on to OnResolveLoginStr, "1" shows a message box, and any other value only logs.
        /// </summary>
        private void GetAccAndPassword(string result, string uin, string sessionid, string loginString)
        {
            LogHelper.LogWarning("登录返回:");
            LogHelper.LogWarning("result:" + result);
            LogHelper.LogWarning("uin:" + uin);
            // The session id and login string are written to the log only as "***" or empty, never
            // as their values.
            LogHelper.LogWarning("sessionid:" + (string.IsNullOrEmpty(sessionid) ? string.Empty : "***"));
            LogHelper.LogWarning("loginString:" + (string.IsNullOrEmpty(loginString) ? string.Empty : "***"));
            if (string.IsNullOrEmpty(result) || string.IsNullOrEmpty(uin))
            {
                LogHelper.LogWarning("GetAccAndPassword: Error");
                return;
            }

            if (mbtnEnterGame == null)
            {
                LogHelper.LogWarning("GetAccAndPassword: mbtnEnterGame is null");
                return;
            }

            if ("2".Equals(result))
            {
                // Puts a 5 cooldown on the enter button and routes the channel logout and
                // switch-account callbacks to API.Scene.AnySdkLogOut before the login string is
                // resolved.
                API.ButtonCool.Click(mbtnEnterGame.gameObject, 5);
                Helper.Sdk.Login.setChannelLogoutCallback(API.Scene.AnySdkLogOut);
                Helper.Sdk.Login.setChannelSwitchAccountCallback(API.Scene.AnySdkLogOut);
                // 成功
                OnResolveLoginStr(uin, sessionid, loginString);
            }
            else if ("1".Equals(result))
            {
                // 该渠道无账号体系
                API.CommonUI.ShowMsgBox("ErrorCode21122".GetSysString(), MessageBoxType.OK);
            }
            else
            {
                LogHelper.LogWarning("GetAccAndPassword: unknow ", result);
                return;
            }

        }

        private void OnSwitchAccountCallBack(string result, string msg)
        {
            LogHelper.Log(result, msg);
        }

        /// <summary>
        /// Takes the channel's login data and chooses a route. A login string containing "_gmid" is
        /// cleaned and sent as a validate string with an empty password. Otherwise the uin and
        /// session id become name and password for LoginGame. In both cases the server id and name
        /// are recorded and the account is saved to cookie afterwards, whether or not the connect
        /// succeeded.
        /// </summary>
        private void OnResolveLoginStr(string uin, string sessionid, string loginString)
        {

            // Config.bAppleID is set on every call, so a later non-apple login clears it.
            if (loginString.Contains("apple"))
            {
                Config.bAppleID = true;
            }
            else
            {
                Config.bAppleID = false;
            }
            if (loginString.Contains("_gmid"))
            {
                //清理转移符号
                if (!string.IsNullOrEmpty(loginString))
                {
                    // All backslashes are removed and each "$$$" becomes ",". For example
                    // "a\b$$$c" becomes "ab,c".
                    if (loginString.Contains("\\"))
                        loginString = loginString.Replace("\\", string.Empty);
                    if (loginString.Contains("$$$"))
                        loginString = loginString.Replace("$$$", ",");
                }

                LoginDataManager.Instance.ChangeAccount(uin, string.Empty);
                LogHelper.LogWarning("OnSendValidateLogin");
                OnSendValidateLogin(loginString);
            }
            else
            {
                LoginDataManager.Instance.ChangeAccount(uin, sessionid);
                LoginGame();
            }

            LoginDataManager.Instance.InsertLastLoginSvrId(LoginDataManager.Instance.strCurrentSvrID, LoginDataManager.Instance.strLastLoginSvrName);
            LoginDataManager.Instance.SaveAccountInfoByCookie();
        }

        /// <summary>
        /// Shared sender for validate-string logins. It needs a current user name that is not
        /// string.Empty and a non-empty string. It connects to the gateway with an empty password
        /// and, once the connect call returns true, opens a connect wait panel and stores the
        /// string in GameNetData.ValidateString. The return value lets callers fall back to
        /// LoginGame.
        /// </summary>
        private bool OnSendValidateLogin(string validateString)
        {
            if (LoginDataManager.Instance.strCurrentUserName == string.Empty || string.IsNullOrEmpty(validateString))
            {
                return false;
            }

            LogHelper.LogWarning("串登陆OnSendValidateLogin");

            if (API.Connect.Gateway.ConnectToGateway(LoginDataManager.Instance.strCurrentSvrIP, LoginDataManager.Instance.SvrPort,
                LoginDataManager.Instance.strCurrentUserName, string.Empty))
            {
                LogHelper.LogWarning("ConnectStage.ConnectTo");
                API.CommonUI.OpenWaitPanel(10, SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_CONNECT, string.Empty);
                GameNetData.ValidateString = validateString;

                return true;
            }

            return false;
        }

        // anysdk 已经登陆 点击进入游戏
        public void SureEnterGame()
        {
            //清理连接状态
            try
            {
                // Entry for the enter-game flow. The old connection is reset first, and a failure
                // there is only logged so the login attempt still goes on.
                API.Connect.Reset();
            }
            catch (Exception err)
            {
                LogHelper.LogError(err.ToString());
            }

            if (!LoginDataManager.Instance.IsAgreeUserContract)
            {
                API.CommonUI.ShowMsgBox("UI_Privacy03".GetUIString(), MessageBoxType.OK);
                return;
            }

            // The chosen server and credentials are copied into GameNetData and Config before any
            // route is taken, so every route below reads the same values.
            GameNetData.ServerId = LoginDataManager.Instance.strCurrentSvrID.IntParse();
            Config.serverId = LoginDataManager.Instance.strCurrentSvrID;
            GameNetData.ServerIp = LoginDataManager.Instance.strCurrentSvrIP;
            GameNetData.User = LoginDataManager.Instance.strCurrentUserName;
            GameNetData.Password = LoginDataManager.Instance.strCurrentPassword;
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.register, true);

           

            //我方账号体系
            if (LaunchInfo.bANYSDK)
            {
                // ANYSDK builds hand login to the channel SDK. The result comes back through
                // GetAccAndPassword, and the weihu check below is skipped.
                Helper.Sdk.Login.ChannelDoLogin(LoginDataManager.Instance.strCurrentSvrID, GetAccAndPassword);
                return;
            }

            //出串或者账密登陆
            else
            {
                // A server in weihu state blocks non-GM login with a message box. Tapping the logo
                // earlier (OnLogoClick) turns this check off.
                if (LoginDataManager.Instance.svrState == Core.Net.ServerState.weihu && !LaunchInfo.bGM && showweihuPrompt)
                {
                    string strText = "UI_LOGIN_WEIHU_ERROR".GetUIString();
                    API.CommonUI.ShowMsgBox(strText, MessageBoxType.OK, null, null);
                    return;
                }

                //QQ
                if (LaunchInfo.bQQ)
                {
                    //新的QQ平台接入 串登陆
                    LitJson.JsonData ls_extendJason = new LitJson.JsonData();
                    // Extra JSON with "pf" set to "qqgame" is added after the comma-joined fields,
                    // giving "#qqdating_gmid" + openKey + "," + openID + ",-1,," + the JSON text.
                    ls_extendJason["pf"] = "qqgame";

                    string validateString = API.StringHelper.StringBuilder("#qqdating_gmid", Helper.mQQMsgHelper.openKey, ","
                   , Helper.mQQMsgHelper.openID, ","
                   , "-1", ","
                   , ","
                   , ls_extendJason.ToJson());

                    string qqOpenId = Helper.mQQMsgHelper.openID;
                    // The QQ openID becomes the account name with an empty password. If the send
                    // fails, the flow falls through to LoginGame, which then rejects the empty
                    // password.
                    LoginDataManager.Instance.ChangeAccount(qqOpenId, string.Empty);

                    //开始进行串登陆
                    if (OnSendValidateLogin(validateString))
                    {
                        return;
                    }
                }
                else if (LaunchInfo.bSteam)
                {
                    if (SteamManager.Initialized)
                    {
                        // The ticket is written into a 1024-byte buffer, and only the pcbTicket
                        // bytes Steam reports are converted to the string in SteamToken.
                        byte[] pTicket = new byte[1024];
                        uint pcbTicket;
                        Steamworks.SteamUser.GetAuthSessionTicket(pTicket, 1024, out pcbTicket);
                        SteamToken = API.Tools.byteToHexStr(pTicket, pcbTicket);
                    }
                    else
                    {
                        API.CommonUI.ShowSystemText("SteamErrorCode001".GetUIString(), SystemType.Text);
                    }
                    
                    // The Steam route returns here in every case. Login goes on only in
                    // OnGetAuthSessionTicketResponse, and when Steam is not initialized only a
                    // system text is shown.
                    return;

                }
                else
                {
                    string validateString = string.Empty;
                    string accountId = string.Empty;
                    // Other builds look for a validate string in the process arguments. If there
                    // is none or the send fails, execution reaches LoginGame below.
                    if (ReciveCommandLine(Environment.GetCommandLineArgs(), ref accountId, ref validateString))
                    {
                        LoginDataManager.Instance.ChangeAccount(accountId, string.Empty);

                        //开始进行串登陆
                        if (OnSendValidateLogin(validateString))
                        {
                            return;
                        }
                    }
                }

                LoginGame();
            }
        }

        private void OnClickEnterGame()
        {
            // The enter button has a 3 cooldown. A tap that API.ButtonCool.Click rejects shows a
            // system text and posts no event.
            if (!API.ButtonCool.Click(mbtnEnterGame.gameObject, 3))
            {
                API.CommonUI.ShowSystemText("LoginPanel_notlogin".GetUIString(), SystemType.Text);
                return;
            }

            if (mUserContractToggle != null)
            {
                if (!mUserContractToggle.isOn)  //如果没同意用户协议
                {
                    API.ButtonCool.Remove(mbtnEnterGame.gameObject);  //取消点击进入游戏按钮的cd
                }
            }

            // The event is posted even when the contract toggle is off; the agreement check is
            // left to SureEnterGame and the other entry points.
            this.DispatchEvent(new UIEvent(OnClientEnterGame));
        }

        /// <summary>
        /// Confirms the typed name and password. It needs contract agreement and two non-empty
        /// fields. The credentials are stored in LoginDataManager, the account sub-panel closes and
        /// the login sub-panel returns, and a channel account switch is requested before
        /// GameNetData is updated.
        /// </summary>
        private void OnClickSureAccount()
        {
            if (!LoginDataManager.Instance.IsAgreeUserContract)
            {
                API.CommonUI.ShowMsgBox("UI_Privacy03".GetUIString(), MessageBoxType.OK);
                return;
            }

            string userNameText = minputAccount.text;
            string passwordText = minputPassword.text;
            if (userNameText != string.Empty && passwordText != string.Empty)
            {
                LoginDataManager.Instance.ChangeAccount(userNameText, passwordText);
                this.ShowSwitchAccount(false);

                mChildLoginPanel.SetActive(true);

                // iPhone uses iOSChangeAccount with GetAccAndPassword, so a channel login result
                // can go on to OnResolveLoginStr. Other platforms call ChannelSwitchAccount, whose
                // callback only logs.
                if (Civilization.Launch.LaunchInfo.bIPhone)
                {
                    Helper.Sdk.Login.iOSChangeAccount(LoginDataManager.Instance.strCurrentSvrID, GetAccAndPassword);
                }
                else
                {
                    Helper.Sdk.Login.ChannelSwitchAccount(LoginDataManager.Instance.strCurrentSvrID, OnSwitchAccountCallBack);
                }
                //切换账号

                GameNetData.ServerId = LoginDataManager.Instance.strCurrentSvrID.IntParse();
                // Unlike ShowSwitchAccount, this sync also copies the password into GameNetData.
                Config.serverId = LoginDataManager.Instance.strCurrentSvrID;
                GameNetData.ServerIp = LoginDataManager.Instance.strCurrentSvrIP;
                GameNetData.User = LoginDataManager.Instance.strCurrentUserName;
                GameNetData.Password = LoginDataManager.Instance.strCurrentPassword;
            }
            else
            {
                API.CommonUI.ShowSystemText("sys_account_password_is_empty".GetSysString(), SystemType.Text);
            }
        }

        private void OnClickSwitchServer()
        {
            ShowServerList();
        }

        private void OnLogoClick()
        {
            // Turns off the weihu message box in SureEnterGame for the rest of this panel's life;
            // nothing sets it back to true.
            showweihuPrompt = false;
        }

        private void OnOldPrompt()
        {
            API.CommonUI.ShowMsgBox("uilogin_AgeReminder".GetUIString(), MessageBoxType.OK,
                                    null, null, null, null, string.Empty, string.Empty, "uilogin_AgeReminderTitle");
        }

        private void OnClickSnailAccount()
        {
            // The login sub-panel is hidden, and the account sub-panel is shown or hidden by the
            // opposite of its current active state.
            mChildLoginPanel.SetActive(false);
            ShowSwitchAccount(!mChildAccountPanel.activeSelf);
        }

        private void LoginGame()
        {
            // Data collection is reported with the current GameNetData values before the
            // credential check, so it runs even when login is refused.
            Singleton<GameDataCollection>.Instance.DataCollect(GameNetData.ServerId, GameNetData.ServerIp, GameNetData.SnailAccount , GameNetData.RoleName);
            // Rejects a user name or password equal to string.Empty with a message box. This is
            // the fallback end of the QQ, command-line and session-id routes.
            if (LoginDataManager.Instance.strCurrentUserName == string.Empty || LoginDataManager.Instance.strCurrentPassword == string.Empty)
            {
                API.CommonUI.ShowMsgBox("ErrorCode51002".GetSysString(), MessageBoxType.OK);
                return;
            }

            try
            {
                // Name-and-password gateway connect. The wait panel opens only when the call
                // returns true, and an exception is logged rather than passed on.
                if (API.Connect.Gateway.ConnectToGateway(LoginDataManager.Instance.strCurrentSvrIP, LoginDataManager.Instance.SvrPort,
                LoginDataManager.Instance.strCurrentUserName, LoginDataManager.Instance.strCurrentPassword))
                {
                    API.CommonUI.OpenWaitPanel(10, SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_CONNECT, string.Empty);
                }
            }
            catch (Exception err)
            {
                LogHelper.LogError(err.ToString());
            }
        }

        private void ShowSwitchAccount(bool bShow)
        {
            // These checks only log; execution goes on and uses the fields below.
            if (minputAccount == null)
            {
                LogHelper.LogError("minputAccount null");
            }

            if (minputPassword == null)
            {
                LogHelper.LogError("minputPassword null");
            }

            if (mlblAccountInfo == null)
            {
                LogHelper.LogError("mlblAccountInfo null");
            }

            if (mChildAccountPanel == null)
            {
                LogHelper.LogError("mChildAccountPanel null");
            }

            if (bShow)
            {
                // Saved values equal to the localized placeholder text show as empty fields, so
                // the placeholder is not edited as a real name or password.
                if (LoginDataManager.Instance.strCurrentUserName != "pleaseinputname".GetUIString())
                {
                    minputAccount.text = LoginDataManager.Instance.strCurrentUserName;
                }
                else
                {
                    minputAccount.text = string.Empty;
                }

                if (LoginDataManager.Instance.strCurrentPassword != "pleaseinputpsw".GetUIString())
                {
                    minputPassword.text = LoginDataManager.Instance.strCurrentPassword;
                }
                else
                {
                    minputPassword.text = string.Empty;
                }

                mChildAccountPanel.SetActive(true);
            }
            else
            {
                // When hiding, the account label is refreshed from the stored name so it matches
                // what OnClickSureAccount just saved.
                if (LoginDataManager.Instance.strCurrentUserName.Length > 0)
                {
                    mlblAccountInfo.text = LoginDataManager.Instance.strCurrentUserName;
                }
                else
                {
                    mlblAccountInfo.text = string.Empty;
                }

                mChildAccountPanel.SetActive(false);
            }

            // Every show or hide also syncs server id, server IP and user name into GameNetData
            // and Config, but not the password.
            GameNetData.ServerId = LoginDataManager.Instance.strCurrentSvrID.IntParse();
            Config.serverId = LoginDataManager.Instance.strCurrentSvrID;
            GameNetData.ServerIp = LoginDataManager.Instance.strCurrentSvrIP;
            GameNetData.User = LoginDataManager.Instance.strCurrentUserName;
        }

        //得到启动参数
        public bool ReciveCommandLine(string[] args, ref string account, ref string validate)
        {
            // Finds the login data in the process arguments. The arguments are joined with ';' and
            // the first match of "SnailBoxBegin.+SnailBoxEnd" is split on ';'. The match must give
            // at least five parts, and parts 2 and 3 are returned as account and validate string.
            // Arguments "x", "SnailBoxBegin", "k", "u1", "tok", "SnailBoxEnd" give account "u1"
            // and validate "tok". Without the extra "k" there are only four parts and the result
            // is false.
            LogHelper.Log("VALIDATELOGIN:ReciveCommandLine");
            if (args == null || args.Length == 0)
            {
                return false;
            }

            // The match is greedy, so it runs to the last "SnailBoxEnd". "." does not match a
            // newline, so the block must not contain one.
            MatchCollection matches = Regex.Matches(string.Join(";", args), @"SnailBoxBegin.+SnailBoxEnd");
            if (matches != null && matches.Count > 0)
            {
                LogHelper.Log("VALIDATELOGIN:", matches[0].Value.Length);
                string[] strCommandlines = matches[0].Value.Split(new[] { ';' });
                if (strCommandlines.Length < 5)
                {
                    return false;
                }
                account = strCommandlines[2];
                validate = strCommandlines[3];
                return true;
            }
            LogHelper.Log("VALIDATELOGIN:ReciveCommandLine error!!");

            return false;
        }

        /// <summary>
        /// 进入选服界面
        /// </summary>
        private void ShowServerList()
        {
            // The Choose_Server listener is added just before the server list opens and is removed
            // once ShowServerInfo handles a choice, so each opening handles one selection.
            // OnDestroy also removes it in case no choice was made.
            API.Event.Add(Civilization.Launch.Event.EventDefine.Choose_Server, this.ShowServerInfo);
            API.UIService.Open<Civilization.GameLogic.Service.ChooseServerPanelService>();
        }

        /// <summary>
        /// 选择服务器回调事件函数
        /// </summary>
        /// <param name="oEvent"></param>
        private void ShowServerInfo(ObjectEvent oEvent)
        {
            var vs = oEvent.data;

            // The event data goes straight to LoginDataManager, and the redraw then reads the
            // updated last-server name, style and state.
            LoginDataManager.Instance.SetChooseServerInfo(vs);

            this.FreshServerUI();

            API.Event.Remove(Civilization.Launch.Event.EventDefine.Choose_Server, this.ShowServerInfo);
        }

        /// <summary>
        /// Undoes OnStart: it removes each button and toggle listener, destroys the instantiated
        /// login model, clears the background texture, removes the server-choice listener and
        /// disposes the Steam callback before the base cleanup runs.
        /// </summary>
        public override void OnDestroy()
        {
            if (systemSettingBtn != null)
            {
                systemSettingBtn.onClick.RemoveListener(OnClickSystemSetting);
                systemSettingBtn = null;
            }

            if (mNationalFlagBtn != null)
            {
                mNationalFlagBtn.onClick.RemoveListener(OnClickLanguageHandler);
                mNationalFlagBtn = null;
            }

            if (mNoticeBtn != null)
            {
                mNoticeBtn.onClick.RemoveListener(ClickNotice);
                mNoticeBtn = null;
            }

            if (mAccountBtn != null)
            {
                mAccountBtn.onClick.RemoveListener(ClickAccountHandler);
                mAccountBtn = null;
            }

            if (mRegistBtn != null)
            {
                mRegistBtn.onClick.RemoveListener(ClickRegistAccount);
                mRegistBtn = null;
            }

            if (mIntroductionBtn != null)
            {
                mIntroductionBtn.onClick.RemoveListener(OnClickIntraduction);
                mIntroductionBtn = null;
            }

            if (mServerStateBtn != null)
            {
                mServerStateBtn.onClick.RemoveListener(this.OnServerStateClickHandler);
                mServerStateBtn = null;
            }

            if (mUserContractBtn != null)
            {
                mUserContractBtn.onClick.RemoveListener(OnClickUserContract);
                mUserContractBtn = null;
            }

            if (mUserContractToggle != null)
            {
                mUserContractToggle.onValueChanged.RemoveListener(OnUserContractToggleValueChange);
                mUserContractToggle = null;
            }

            if (null != mLanguageSubUI)
            {
                mLanguageSubUI.OnDestroy();
                mLanguageSubUI = null;
            }

            // These four listeners are removed without a null check, unlike the ones above.
            mbtnEnterGame.onClick.RemoveListener(OnClickEnterGame);
            mbtnSureAccount.onClick.RemoveListener(OnClickSureAccount);
            mbtnSwitchServer.onClick.RemoveListener(OnClickSwitchServer);
            mbtnSnailAccount.onClick.RemoveListener(OnClickSnailAccount);

            // uiLogin is the object instantiated in OnLoginModel; it is destroyed here and the
            // reference is cleared.
            Core.Helpers.Helper.Asset.Destroy(uiLogin);
            uiLogin = null;

            if (backTex != null)
            {
                backTex.texture = null;
            }

            mVersion = null;
            mChildLoginPanel = null;

            mbtnEnterGame = null;

            mbtnSnailAccount = null;
            mbtnSwitchServer = null;

            mlblServerNum = null;
            mlblServerInfo = null;

            mlblAccountInfo = null;
            mspAccountSprite = null;
            mChildAccountPanel = null;
            minputPassword = null;
            minputAccount = null;
            mbtnSureAccount = null;

            // Removes the server-choice listener added by ShowServerList, in case the panel is
            // destroyed while the server list is still open.
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Choose_Server, this.ShowServerInfo);

            if (m_GetAuthSessionTicketResponse != null)
            {
                m_GetAuthSessionTicketResponse.Dispose();
                m_GetAuthSessionTicketResponse = null;
            }

            if (moldPrompt != null)
            {
                moldPrompt.onClick.RemoveListener(OnOldPrompt);
                moldPrompt = null;
            }

            if(logoBtn != null)
            {
                logoBtn.onClick.RemoveListener(OnLogoClick);
                logoBtn = null;
            }

            base.OnDestroy();
        }
    }
}

/// <summary>
/// Aided处理类
/// </summary>
class AidedCallbackDefine
{

    // 安卓apk版本检查更新
    public const string ON_CHECK_NEW_VERSION_UPDATE = "onCheckNewVersion";

    // 输出清后台进程完毕
    public const string ON_CLEAR_BACKGROUND_PROCESS = "onClearBackgroundProcessFinish"; 

    /// <summary>
    /// The value is the plain callback name text, so it has to match, letter for letter, the name
    /// the callback is registered or sent under; renaming the constant changes nothing at runtime,
    /// but editing the string does.
    /// </summary>
    public const string ON_REQUEST_PERMISSION = "onRequestPermission";

    /// <summary>
    /// A separate key from ON_REQUEST_PERMISSION whose text adds only the New suffix, so the two
    /// permission callbacks can be told apart and handled on their own.
    /// </summary>
    public const string ON_REQUEST_PERMISSION_NEW = "onRequestPermissionNew";
    #region 手机动态码相关

    //获取旧绑定信息验证码
    public const string ONGETOLDMOBILEVERIFYCODERESULT = "OnGetOldMobileVerifyCodeResult";
    //检查旧绑定信息验证验证通过
    public const string ONCHECKOLDMOBILENUMBERRESULT = "OnCheckOldMobileNumberResult";
    //获取新绑定信息验证码结果
    public const string ONGETNEWMOBILEVERIFYCODERESULT = "OnGetNewMobileVerifyCodeResult";
    //修改绑定信息结果
    public const string ONBINDNEWMOBILECHANGERESULT = "OnBindNewMobileChangeResult";

    //获取绑定信息回调
    public const string ONGETBINDMOBILEOREMAIL = "OnGetBindMobileOrEmail";

    #endregion

    #region S1内部暂时需求

    // 角色匹配
    public const string ONMATCHINGROLERESULT = "OnMatchingRoleResult";
    // 角色解绑
    public const string ONDESTRUCTIONROLERESULT = "OnDestructionRoleResult";
    // 角色查询
    public const string ONQUERYROLERESULT = "OnQueryRoleResult";
	//apple  登入成功
	public const string ONSIGNAPPLELOGINCOMPLETE = "OnSignAppleLoginComplete";


    //角色绑定验证
	//角色被绑定回调
	public const string ONAUTHEMAILROLE = "OnAuthemailRole";
    //角色解绑账号
    public const string ONDESTRUCTIONROLEACCOUNT = "OnDestructionRoleAccount";
    #endregion
}

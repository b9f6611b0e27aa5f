/*
 * Defines the defaults that payment channel classes inherit: Init succeeds, Pay reports SUCCESS
 * without doing anything, Currency is empty, and each server-message handler, which receives a
 * VarStore and the index where its fields start, does nothing unless overridden. Pay_GetIdfa is
 * the one handler here with a default body.
 */
using Civilization.Lanuch.SystemText;

using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Define;




public abstract class BasePay
{
    public virtual string Currency { get { return string.Empty; } }
    protected BasePay() { }
    //虚方法
    public virtual bool Init() { return true; }
    public virtual GamePay.PayResult Pay(PaymentConfigData data)
    {
        return GamePay.PayResult.SUCCESS;
    }
    /// 获得Appstore充值定单
    public virtual void Pay_RespondOrder(VarStore var, int index)
    {

    }
    /// 充值获得点券,点券不发放到角色的时候
    public virtual void Pay_PamentSerial(VarStore var, int index)
    {

    }
    /// 尊贵绿钻查询充值结果
    public virtual void Pay_TencentBlance(VarStore var, int index)
    {

    }
    /// 查询是不是首次购买
    public virtual void Pay_FirstBuy(VarStore var, int index)
    {

    }
    /// 购买卡成功
    public virtual void Pay_BuyCardSucceed(VarStore var, int index)
    {

    }
    /// 根据产品ID可以判断是否可以充值此项目
    public virtual void Pay_CanPayItem(VarStore var, int index)
    {

    }

    /// 查询设备的IDFA
    public virtual void Pay_GetIdfa(VarStore var, int index)
    {
        // Replies on the same custom pay message with tag 8, followed by the device id and the
        // IDFA taken from Config; the incoming var and index are not read.
        var vs = VarStore.CreateVarStore();
        vs.AddInt(8);
        vs.AddString(Config.strDeviceCid);
        vs.AddString(Config.strDeviceIDFA);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }
    /// 消耗华为Point

    public virtual void ConsumeGalvoRioPoint(VarStore var, int index) { }

    /// 请求订单返还
    public virtual void Pay_OrderBack(VarStore var, int index)
    {

    }

    /// 获取steam用户ID绑定CID
    public virtual void  SteamUserInfo(VarStore var, int index) { }
}

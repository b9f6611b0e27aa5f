/// <summary>
/// Sub-commands of the pay message (ChargeSigComfig.ProtoIndex) used by the PC and Steam stores,
/// and the order kinds they put in the fourth slot of an order (sub-command 1). A reply from the
/// server names the sub-command it answers (PayShopCallBack): the can-pay check comes back as 7,
/// the payment serial as 2 and the Steam user info as 21.
/// </summary>
public enum ServerMsgType
{
    PAYMENT_PARAMETERS = 2,
    GO_WITH_STEAM = 2,
    CREATE_ORDER2_WEB = 6,
    CREATE_SERIALNUMBER2_WEB = 7,
    GET_CURRENCY_MSG = 21,
    INIT_TRANS_STEAM = 22,
}

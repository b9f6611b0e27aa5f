/// <summary>
/// Sub-message ids of the server's pay replies (custom message 500, slot 2). A reply to a request
/// on message 600 carries the number of that request's sub-command (1 order, 7 can-pay check,
/// 8 device id, 14 mall list, 15 card state, 19 QQ order, 30 account deletion).
/// </summary>
public enum PayShopCallBack
{
    SC_PAY_RESPOND_ORDER = 1,
    SC_PAY_PAYMENT_SERIAL = 2,
    SC_PAY_TENCENT_BALANCE = 3,
    SC_PAY_FRIST_BUY = 4,
    SC_BUY_CARD_SUCCEED = 5,
    SC_PAY_CAN_PAY_ITEM = 7,
    SC_PAY_GET_IDFA = 8,
    REFRESH_ADD_ITEM_MALL = 14,
    SC_QUERY_CARD_LEFT_DAY = 15,
    SC_GET_QQ_ORDER = 19,
    NOTIFY_CONSUME_GALVORIO_POINT = 20,
    SC_STEAM_USERINFO = 21,
    SC_DELETE_ACCOUNT = 30,
}

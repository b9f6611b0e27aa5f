/*
 * Loads the shop configuration XML and flattens it into per-section attribute rows. Those rows
 * become the mall item list, VIP gift table, button texts and payment configs that the rest of the
 * game queries. Init picks the source: the text already in Config.mstrShopData, or, when that is
 * empty and ShopProductData has no products yet, the bundled shop_item_full asset loaded
 * asynchronously into LoadXmlCall; FreshShopListFile downloads a fresh copy and reruns Init.
 * ReadXml clears every collection, fills the raw row lists, builds the derived tables, and calls
 * ShopProductData.InitShopData to rebuild its category index. Payment configs live in two
 * dictionaries: xmlPaymentConfigDict holds each accepted pay rule from the XML, while
 * paymentConfigDict gains entries only through SetProductPaymentPrice or AddPaymentConfigData, and
 * lookups try it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using LitJson;
using UnityEngine;


public class ShopDataManager
{
    /// <summary>
    /// Raw rows from ReadXml, one per Property node, each dictionary mapping an attribute name
    /// (without its '@') to its text. This list takes the Shop_Item_Package section and feeds
    /// LoadVipData; the next four take Shop_Item, ShopBtnName, Pay_rule and guide_level.
    /// </summary>
    protected List<Dictionary<string, String>> mVipProductList = AllocHelper.CreateList<Dictionary<string, String>>();
    protected List<Dictionary<string, String>> mShopProductList = AllocHelper.CreateList<Dictionary<string, String>>();
    protected List<Dictionary<string, String>> mShopBtnNameList = AllocHelper.CreateList<Dictionary<string, String>>();
    protected List<Dictionary<string, String>> mPayRuleList = AllocHelper.CreateList<Dictionary<string, String>>();
    protected List<Dictionary<string, String>> mUnlockList = AllocHelper.CreateList<Dictionary<string, String>>();
// 玩家可购商品列表
    public List<MallItemInfo> MallItemInfos { get { return mallItemInfos; } }
    protected List<MallItemInfo> mallItemInfos = AllocHelper.CreateList<MallItemInfo>();
//VIP 礼包
    protected DictionaryEx<string, VipGiftData> mallVipInfos = AllocHelper.CreateDictionaryEx<string, VipGiftData>();
// 商城按鈕文字
    public DictionaryEx<string, string> MallBtnNames { get { return mallBtnNames; } }
    protected DictionaryEx<string, string> mallBtnNames = AllocHelper.CreateDictionaryEx<string, string>();

    /// <summary>
    /// Every pay rule that LoadShopPayRule accepted from the XML, keyed by its ID; lookups fall
    /// back to these entries when paymentConfigDict has no match.
    /// </summary>
    public DictionaryEx<String, PaymentConfigData> XMLPaymentConfigDict { get { return xmlPaymentConfigDict; } } 
    protected DictionaryEx<String, PaymentConfigData> xmlPaymentConfigDict = AllocHelper.CreateDictionaryEx<String, PaymentConfigData>();
    
    /// <summary>
    /// Holds only entries added by SetProductPaymentPrice, which puts a config here once a store
    /// price for its ProductID arrives, or by AddPaymentConfigData; GetPaymentConfigCount and
    /// GetPaymentConfigList look at this dictionary alone.
    /// </summary>
    public DictionaryEx<string, PaymentConfigData> PaymentConfigDict { get { return paymentConfigDict; } } 
    protected DictionaryEx<string, PaymentConfigData> paymentConfigDict =   AllocHelper.CreateDictionaryEx<string, PaymentConfigData>();
    
    /// <summary>
    /// The last Config.mstrShopData text that Init parsed, so calling Init again with unchanged
    /// text does nothing.
    /// </summary>
    protected string LastProduct = string.Empty;
    /// <summary>
    /// While false, ReadXml rebuilds xmlPaymentConfigDict through LoadShopPayRule; when true, that
    /// step is skipped and the dictionary stays empty after ReadXml has cleared it.
    /// </summary>
    protected bool Is_GetShopList = false;
    protected int RequestDataFromiOSCount = 0;
    protected const int RequestDataFromiOSCountLimit = 10;

    protected float lastRequestAppDataTimer = 0f;
    protected const float requestAppDataTimerGap = 5.0f;

    /// <summary>
    /// Chooses the shop XML source. An empty Config.mstrShopData with no products in
    /// ShopProductData.mProductDic starts the async load of the bundled asset, while an empty
    /// string with products already indexed does nothing. Non-empty text is parsed at once, but
    /// only if it differs from LastProduct.
    /// </summary>
    public virtual void Init()
    {
        if (string.IsNullOrEmpty(Config.mstrShopData))
        {
            // Checking the product index means a later Init call, once a catalogue is indexed,
            // does not reload the bundled file over it.
            if (ShopProductData.mProductDic == null || ShopProductData.mProductDic.Count <= 0)
            {
                string strFileName = API.StringHelper.StringBuilder(ResourceDefine.XMLPath ,"shop_item_full");
            
                Helper.Asset.LoadAssetAsync(strFileName, LoadXmlCall, null);
            }
        }
        else if (Config.mstrShopData != LastProduct)
        {
            // LastProduct is updated before parsing, so text whose parse fails is not tried again
            // by a later Init with the same text.
            LastProduct = Config.mstrShopData;
            ReadXml(Config.mstrShopData);
        }

    }

    /// <summary>
    /// Empties every collection and then drops the references, so the instance is finished
    /// afterwards. AddPaymentConfigData and GetPaymentConfigData check for null and do nothing or
    /// return null, while the other methods that touch these fields expect Destroy not to have run.
    /// </summary>
    public virtual void Destroy()
    {
        mVipProductList.Clear();
        mShopProductList.Clear();
        mShopBtnNameList.Clear();
        mPayRuleList.Clear();
        mUnlockList.Clear();
        
        mallItemInfos.Clear();
        mallVipInfos.Clear();
        mallBtnNames.Clear();
        xmlPaymentConfigDict.Clear();
        paymentConfigDict.Clear();
        
        mVipProductList = null;
        mShopProductList = null;
        mShopBtnNameList = null;
        mPayRuleList = null;
        
        mUnlockList = null;
        mallItemInfos = null;
        mallVipInfos = null;
        mallBtnNames = null;
        xmlPaymentConfigDict = null;
        paymentConfigDict = null;
        RequestDataFromiOSCount = 0;
}

    /// <summary>
    /// Completion callback of the async asset load started by Init. Only a TextAsset is parsed, and
    /// it is unloaded after ReadXml has read its text; a null or non-text asset is ignored without
    /// a log.
    /// </summary>
    protected void LoadXmlCall(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
    {
        if (oAsset != null)
        {
            if (oAsset is TextAsset)
            {
                ReadXml((oAsset as TextAsset).text);
                Helper.Asset.UnLoadAsset(oAsset);
            }
        }
    }
    /// <summary>
    /// Rebuilds all shop state from one XML text. Every collection is cleared first, so a failure
    /// part-way leaves them empty or partly filled. The catch logs the exception without rethrowing
    /// it, and the derived tables after the failing step are not built.
    /// </summary>
    protected void ReadXml(string content)
    {
        try
        {
            mVipProductList.Clear();
            mShopProductList.Clear();
            mShopBtnNameList.Clear();
            mPayRuleList.Clear();
            mUnlockList.Clear();
            
            mallItemInfos.Clear();
            mallVipInfos.Clear();
            mallBtnNames.Clear();
            xmlPaymentConfigDict.Clear();
            paymentConfigDict.Clear();
            
            string str = content;
            // Drops anything before the first '<', such as a byte-order mark or leading
            // whitespace. Text with no '<' gives -1 here, Substring then throws, and the catch
            // logs it.
            int iTmp = str.IndexOf('<');
            str = str.Substring(iTmp);
            XMLParser xml = new XMLParser();

            XMLNode _root = xml.Parse(str);
            // Each Object child may hold any of the five sections. A missing Object list stops the
            // parse with a warning and leaves every collection empty.
            XMLNodeList ObjectList = (XMLNodeList)_root["Object"];
            if (ObjectList == null)
            {
                LogHelper.LogWarning("EquipStrengthenConfiger::ShopDataManager data Error!!");
                return;
            }
            // The same flattening runs for every section: each Property node becomes one
            // dictionary. A Property with attributes @ID="7" and @Amount="2" yields {ID:"7",
            // Amount:"2"}; keys without a leading '@' and null values are dropped, and a repeated
            // key keeps its last value.
            for (int i = 0; i < ObjectList.Count; i++)
            {
                XMLNode node = ObjectList[i] as XMLNode;
                XMLNodeList dataList = node.GetNodeList("Shop_Item_Package");
                if (dataList != null)
                {
                    for (int j = 0; j < dataList.Count; j++)
                    {
                        XMLNode subnode = dataList[j] as XMLNode;
                        XMLNodeList listProperty = subnode.GetNodeList("Property");
                        if (listProperty != null)
                        {
                            for (int k = 0; k < listProperty.Count; k++)
                            {
                                XMLNode subnodeProperty = listProperty[k] as XMLNode;
                                Dictionary<string, string> tmpList = AllocHelper.CreateDictionary<string, string>();
                                foreach (System.Collections.DictionaryEntry go in subnodeProperty)
                                {
                                    if (go.Value == null)
                                        continue;
                                    string strKey = go.Key as string;
                                    // Only '@'-prefixed keys are kept; an empty key would make
                                    // strKey[0] throw, which ends the whole parse through the
                                    // catch.
                                    if (strKey[0] != '@')
                                        continue;
                                    strKey = strKey.Substring(1);
                                    if (!tmpList.ContainsKey(strKey))
                                        tmpList.Add(strKey, (string)go.Value);
                                    else
                                        tmpList[strKey] = (string)go.Value;
                                }
                                // Rows are appended in document order across all Object nodes, and
                                // LoadVipData later uses that order as the VIP level.
                                mVipProductList.Add(tmpList);
                            }
                        }
                    }
                }
                node = ObjectList[i] as XMLNode;
                dataList = node.GetNodeList("Pay_rule");
                if (dataList != null)
                {
                    for (int j = 0; j < dataList.Count; j++)
                    {
                        XMLNode subnode = dataList[j] as XMLNode;
                        XMLNodeList listProperty = subnode.GetNodeList("Property");
                        if (listProperty != null)
                        {
                            for (int k = 0; k < listProperty.Count; k++)
                            {
                                XMLNode subnodeProperty = listProperty[k] as XMLNode;
                                Dictionary<string, string> tmpList = AllocHelper.CreateDictionary<string, string>();
                                foreach (DictionaryEntry go in subnodeProperty)
                                {
                                    if (go.Value == null)
                                        continue;
                                    string strKey = go.Key as string;
                                    if (strKey[0] != '@')
                                        continue;
                                    strKey = strKey.Substring(1);
                                    if (!tmpList.ContainsKey(strKey))
                                        tmpList.Add(strKey, (string)go.Value);
                                    else
                                        tmpList[strKey] = (string)go.Value;
                                }
                                mPayRuleList.Add(tmpList);
                            }
                        }
                    }
                }
                node = ObjectList[i] as XMLNode;
                dataList = node.GetNodeList("Shop_Item");
                if (dataList != null)
                {
                    for (int j = 0; j < dataList.Count; j++)
                    {
                        XMLNode subnode = dataList[j] as XMLNode;
                        XMLNodeList listProperty = subnode.GetNodeList("Property");
                        if (listProperty != null)
                        {
                            for (int k = 0; k < listProperty.Count; k++)
                            {
                                XMLNode subnodeProperty = listProperty[k] as XMLNode;
                                Dictionary<string, string> tmpList = AllocHelper.CreateDictionary<string, string>();
                                foreach (DictionaryEntry go in subnodeProperty)
                                {
                                    if (go.Value == null)
                                        continue;
                                    string strKey = go.Key as string;
                                    if (strKey[0] != '@')
                                        continue;
                                    strKey = strKey.Substring(1);
                                    if (!tmpList.ContainsKey(strKey))
                                        tmpList.Add(strKey, (string)go.Value);
                                    else
                                        tmpList[strKey] = (string)go.Value;
                                }
                                mShopProductList.Add(tmpList);
                            }
                        }
                    }
                }
                node = ObjectList[i] as XMLNode;
                dataList = node.GetNodeList("guide_level");
                if (dataList != null)
                {
                    for (int j = 0; j < dataList.Count; j++)
                    {
                        XMLNode subnode = dataList[j] as XMLNode;
                        XMLNodeList listProperty = subnode.GetNodeList("Property");
                        if (listProperty != null)
                        {
                            for (int k = 0; k < listProperty.Count; k++)
                            {
                                XMLNode subnodeProperty = listProperty[k] as XMLNode;
                                Dictionary<string, string> tmpList = AllocHelper.CreateDictionary<string, string>();
                                foreach (DictionaryEntry go in subnodeProperty)
                                {
                                    if (go.Value == null)
                                        continue;
                                    string strKey = go.Key as string;
                                    if (strKey[0] != '@')
                                        continue;
                                    strKey = strKey.Substring(1);
                                    if (!tmpList.ContainsKey(strKey))
                                        tmpList.Add(strKey, (string)go.Value);
                                    else
                                        tmpList[strKey] = (string)go.Value;
                                }
                                mUnlockList.Add(tmpList);
                            }
                        }
                    }
                }
                node = ObjectList[i] as XMLNode;
                dataList = node.GetNodeList("ShopBtnName");
                if (dataList != null)
                {
                    for (int j = 0; j < dataList.Count; j++)
                    {
                        XMLNode subnode = dataList[j] as XMLNode;
                        XMLNodeList listProperty = subnode.GetNodeList("Property");
                        if (listProperty != null)
                        {
                            for (int k = 0; k < listProperty.Count; k++)
                            {
                                XMLNode subnodeProperty = listProperty[k] as XMLNode;
                                Dictionary<string, string> tmpList = AllocHelper.CreateDictionary<string, string>();
                                foreach (DictionaryEntry go in subnodeProperty)
                                {
                                    if (go.Value == null)
                                        continue;
                                    string strKey = go.Key as string;
                                    if (strKey[0] != '@')
                                        continue;
                                    strKey = strKey.Substring(1);
                                    if (!tmpList.ContainsKey(strKey))
                                        tmpList.Add(strKey, (string)go.Value);
                                    else
                                        tmpList[strKey] = (string)go.Value;
                                }
                                mShopBtnNameList.Add(tmpList);
                            }
                        }
                    }
                }
            }

            // The derived tables are built only after every section has been read. InitShopData
            // runs after LoadShopMallProduct has refilled mallItemInfos, and it builds its
            // category index from Helper.shopHelper.MallItemInfos.
            LoadVipData();
            LoadShopBtnName();
            LoadShopMallProduct();
		    ShopProductData.InitShopData();

            if (!Is_GetShopList)
            {
                LoadShopPayRule();
            }
        }
        catch (Exception e)
        {
            LogHelper.LogError("ShopDataManager::ReadXml --> ", e.ToString());
        }
    }
    /// <summary>
    /// Turns each Shop_Item_Package row into a VipGiftData whose lv is the row's position, starting
    /// at 0, and keys it by the row's ID. Rows sharing an ID overwrite each other: with IDs a, b,
    /// a, entry a ends with lv 2 and entry b with lv 1.
    /// </summary>
    protected void LoadVipData()
    {
        if (mVipProductList.Count < 1)
            return;

        for (int i=0; i<mVipProductList.Count; i++)
        {
            Dictionary<string, String> giftData = mVipProductList[i];
            VipGiftData vipData = new VipGiftData();
            vipData.lv = i;
            if (giftData.ContainsKey("ID"))
            {
                vipData.productId = giftData["ID"];
            }
            if (giftData.ContainsKey("ItemConfigID"))
            {
                vipData.conifgId = giftData["ItemConfigID"];
            }
            if (mallVipInfos.ContainsKey(vipData.productId))
            {
                mallVipInfos[vipData.productId] = vipData;
            }
            else
            {
                mallVipInfos.Add(vipData.productId, vipData);
            }
        }
    }
    /// <summary>
    /// Maps each ShopBtnName row's ID to its TextName, and the last row wins on a repeated ID. A
    /// missing ID or TextName is read as string.Empty, so all rows lacking an ID share that one
    /// key.
    /// </summary>
    protected void LoadShopBtnName()
    {
        if (mShopBtnNameList.Count < 1)
            return;

        for (int i = 0; i < mShopBtnNameList.Count; i++)
        {
            Dictionary<string, String> btnName = mShopBtnNameList[i];
            string strID = string.Empty;
            string strTextName = string.Empty;
            if (btnName.ContainsKey("ID"))
            {
                strID = btnName["ID"];
            }
            if (btnName.ContainsKey("TextName"))
            {
                strTextName = btnName["TextName"];
            }
            if (!mallBtnNames.ContainsKey(strID))
            {
                mallBtnNames.Add(strID, strTextName);
            }
            else
            {
                mallBtnNames[strID] = strTextName;
            }
        }
    }
    /// <summary>
    /// Turns each Shop_Item row into a MallItemInfo and appends it, keeping XML order and any
    /// duplicates. Numeric attributes go through IntParse with 0 as the fallback, and bBind is true
    /// only for the value 1; an absent attribute leaves the field as MallItemInfo sets it.
    /// </summary>
    protected void LoadShopMallProduct()
    {
        if (mShopProductList.Count<1)
            return;
        
        for (int i = 0; i < mShopProductList.Count; i++)
        {
            MallItemInfo cInfo = new MallItemInfo();
            Dictionary<string, String> shopInfo = mShopProductList[i];
            if (shopInfo.ContainsKey("ID"))
            {
                cInfo.productId = shopInfo["ID"];
            }
            if (shopInfo.ContainsKey("ConfigID"))
            {
                cInfo.ItemID = shopInfo["ConfigID"];
            }
            if (shopInfo.ContainsKey("ButtonType"))
            {
                cInfo.ButtonType = shopInfo["ButtonType"].IntParse(0);
            }
            if (shopInfo.ContainsKey("Amount"))
            {
                cInfo.Amount = shopInfo["Amount"].IntParse(0);
            }
            if (shopInfo.ContainsKey("CapitalType"))
            {
                cInfo.CapitalType = (CapitalType)shopInfo["CapitalType"].IntParse(0);
            }
            if (shopInfo.ContainsKey("LimitNum"))
            {
                cInfo.LimitNum = shopInfo["LimitNum"].IntParse(0);
            }
            if (shopInfo.ContainsKey("bBind"))
            {
                cInfo.bBind = (shopInfo["bBind"].IntParse(0) == 1);
            }
            if (shopInfo.ContainsKey("Show"))
            {
                cInfo.Show = shopInfo["Show"].IntParse(0);
            }
            // PriceRule is a comma-separated list of ints, and a piece that does not parse stays 0
            // because TryParse writes 0 on failure. For example "10,x,30" gives {10, 0, 30}, and
            // an empty value gives {0}.
            if (shopInfo.ContainsKey("PriceRule"))
            {
                cInfo.Price = new int[0];
                string strPriceRule = shopInfo["PriceRule"];
                string[] strPrice = strPriceRule.Split(',');
                int nLen = strPrice.Length;
                int[] nPrice = new int[nLen];
                for (int j = 0; j < nLen; j++)
                {
                    Int32.TryParse(strPrice[j], out nPrice[j]);
                }
                cInfo.Price = nPrice;
            }
            mallItemInfos.Add(cInfo);
        }
    }
    /// <summary>
    /// Builds one PaymentConfigData per Pay_rule row and adds it to xmlPaymentConfigDict under its
    /// ID. A row is skipped when it has no PayType or its PayType parses below 0. When
    /// LaunchInfo.bArab is set, the row with ID "1" is skipped as well.
    /// </summary>
    protected virtual void LoadShopPayRule()
    {
        if (mPayRuleList.Count < 1)
            return;

        for (int i = 0; i < mPayRuleList.Count; i++)
        {
            PaymentConfigData payInfo = new PaymentConfigData();
            Dictionary<string, String> payRule = mPayRuleList[i];
            if (payRule.ContainsKey("PayType"))
            {
                int type = payRule["PayType"].IntParse(0);
                if (type >= 0)
                {
                    payInfo.PayType = type;
                    if (payRule.ContainsKey("ID"))
                    {
                        payInfo.ID = payRule["ID"];
                    }
                    if (payRule.ContainsKey("SteamID"))
                    {
                        payInfo.SteamID = payRule["SteamID"];
                    }
                    if (payRule.ContainsKey("SteamPrice"))
                    {
                        payInfo.SteamPrice = payRule["SteamPrice"];
                    }
                    if (payRule.ContainsKey("SteamIcon"))
                    {
                        payInfo.SteamIcon = payRule["SteamIcon"];
                    }
                    if (payRule.ContainsKey("Name"))
                    {
                        payInfo.Name = payRule["Name"];
                    }
                    if (payRule.ContainsKey("ProductID"))
                    {
                        payInfo.ProductID = payRule["ProductID"];
                    }
                    if (payRule.ContainsKey("ShowPrice"))
                    {
                        payInfo.ShowPrice = payRule["ShowPrice"];
                    }
                    // ShowPrice is decided in three steps: the XML ShowPrice comes first, then the
                    // PersianPrice and PersianName text joined together when
                    // LaunchInfo.bMiddleEast is set. Last comes any non-empty price cached for the
                    // ProductID, which wins over both.
                    if (LaunchInfo.bMiddleEast)
                    {
                        payInfo.ShowPrice = API.StringHelper.StringBuilder(payRule["PersianPrice"] ,payRule["PersianName"]);
                    }

                    string strPrice = Helper.shopHelper.GetShowPriceFromCache(payInfo.ProductID);
                    if (!string.IsNullOrEmpty(strPrice))
                    {
                        payInfo.ShowPrice = strPrice;
                    }
                    if (payRule.ContainsKey("MoneyCost"))
                    {
                        payInfo.MoneyCost = payRule["MoneyCost"];
                    }
                    if (payRule.ContainsKey("SnailCoin"))
                    {
                        payInfo.SnailCoin = payRule["SnailCoin"];
                    }
                    if (payRule.ContainsKey("GiftReward"))
                    {
                        payInfo.GiftReward = payRule["GiftReward"];
                    }
                    if (payRule.ContainsKey("FirstReward"))
                    {
                        payInfo.FirstReward = payRule["FirstReward"];
                    }
                    if (payRule.ContainsKey("IsDebug"))
                    {
                        payInfo.IsDebug = payRule["IsDebug"].IntParse(0);
                    }
                    if (payRule.ContainsKey("Icon"))
                    {
                        payInfo.Icon = payRule["Icon"];
                    }
                    if (payRule.ContainsKey("Background"))
                    {
                        payInfo.Background = payRule["Background"];
                    }
                    if (payRule.ContainsKey("Tips"))
                    {
                        payInfo.Tips = payRule["Tips"];
                    }
                    if (payRule.ContainsKey("GiftTips"))
                    {
                        payInfo.GiftTips = payRule["GiftTips"];
                    }
                    if (payRule.ContainsKey("Recommond"))
                    {
                        payInfo.Recommond = (payRule["Recommond"]).BoolParse(false);
                    }
                    if (payRule.ContainsKey("SpecialTips"))
                    {
                        payInfo.SpecialTips = payRule["SpecialTips"];
                    }
                    if (payRule.ContainsKey("TotalGift"))
                    {
                        payInfo.TotalGift = payRule["TotalGift"].IntParse(0);
                    }
                    if (payRule.ContainsKey("UWPID"))
                    {
                        payInfo.UWPID = payRule["UWPID"];
                    }
                    // index is the row's position in mPayRuleList, counting skipped rows, so
                    // indices can have gaps: if row 1 is skipped, the kept rows carry 0, 2, 3 and
                    // so on.
                    payInfo.index = i;
                    if (LaunchInfo.bArab)
                    {
                        if (payInfo.ID.Equals("1"))
                        {
                            continue;
                        }
                    }
                    xmlPaymentConfigDict.Add(payInfo.ID, payInfo);
                }
            }
        }
    }
    /// <summary>
    /// Does nothing here; subclasses can override it.
    /// </summary>
    public virtual void ChangeAndroidProductPrice(string strProducts)
    {}
    
    /// <summary>
    /// Does nothing here. GetPaymentConfigData calls it each time a lookup has to fall back to
    /// xmlPaymentConfigDict, so an override runs on every such miss.
    /// </summary>
    public virtual void RequestProductData( ) {}
    
    /// <summary>
    /// Applies a store-reported price to a ProductID. It saves the price through Helper.shopHelper,
    /// finds the first XML config with that ProductID, sets its ShowPrice, and stores it in
    /// paymentConfigDict under its ID, replacing any entry there. A ProductID with no XML config is
    /// only saved through Helper.shopHelper.
    /// </summary>
    protected  void SetProductPaymentPrice(string pid, string price)
    {
        Helper.shopHelper.SaveShowPrice2Cache(pid, price);
        foreach (PaymentConfigData cData in xmlPaymentConfigDict.Values)
        {
            if (cData.ProductID == pid)
            {
                // tConfigData is the same object as the xmlPaymentConfigDict entry, so that
                // entry's ShowPrice changes too and both dictionaries share one instance.
                PaymentConfigData tConfigData = cData;
                LogHelper.Log(API.StringHelper.StringBuilder(
                    "TTT SetProductPaymentPrice  Name: " ,cData.Name, "ProductID: " ,cData.ProductID, " price = " ,price ));
                tConfigData.ShowPrice = price;
                paymentConfigDict[tConfigData.ID] = tConfigData;
                break;
            }
        }
    }
    
    /// <summary>
    /// Maps a config ID to its store ProductID, first logging every ID and ProductID pair in
    /// paymentConfigDict. paymentConfigDict is tried before xmlPaymentConfigDict; a null or empty
    /// id, or an ID found in neither, gives string.Empty.
    /// </summary>
    public string GetAppProduceId(string id)
    {
        LogHelper.Log(API.StringHelper.StringBuilder("TTTT GetAppProduceId: " ,id ));
        if (string.IsNullOrEmpty(id))
        {
            return string.Empty;
        }
        string str = "TTTT GetAppProduceId paymentConfigDict List:";
        foreach (KeyValuePair<string, PaymentConfigData> key in paymentConfigDict)
        {
            str = API.StringHelper.StringBuilder(str, key.Value.ID, "  -  " ,key.Value.ProductID );
        }
        LogHelper.Log(str);
        PaymentConfigData data;
        if (PaymentConfigDict.TryGetValue(id, out data) && data != null)
        {
            return data.ProductID;
        }
        if (XMLPaymentConfigDict.TryGetValue(id, out data) && data != null)
        {
            return data.ProductID;
        }
        return string.Empty;
    }
    
        
    /// <summary>
    /// Reverse lookup that returns the first XML config whose ProductID equals id, or null;
    /// paymentConfigDict is not searched.
    /// </summary>
    public PaymentConfigData GetProduceIndexByAppProduceId(string id)
    {
        foreach (PaymentConfigData payConfigData in xmlPaymentConfigDict.Values)
        {
            if (payConfigData.ProductID == id)
            {
                return payConfigData;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds only when the key is new, so an existing entry, including one stored by
    /// SetProductPaymentPrice, is never replaced here.
    /// </summary>
    public void AddPaymentConfigData(string str, PaymentConfigData data)
    {
        if(PaymentConfigDict != null && !PaymentConfigDict.ContainsKey(str))
        {
            PaymentConfigDict.Add(str, data);
        }
        
    }
    

    /// <summary>
    /// A paymentConfigDict entry is returned first. On a fall back to the XML entry,
    /// RequestProductData is called before returning, and the config returned may still carry only
    /// its XML or cached ShowPrice.
    /// </summary>
    public PaymentConfigData GetPaymentConfigData(string str)
    {
        if (PaymentConfigDict != null && PaymentConfigDict.ContainsKey(str))
        {
            return PaymentConfigDict[str];
        }
        if (XMLPaymentConfigDict != null && XMLPaymentConfigDict.ContainsKey(str))
        {
            RequestProductData();
            return XMLPaymentConfigDict[str];
        }
        return null;
    }

    /// <summary>
    /// Counts only paymentConfigDict, so XML configs without an entry there are left out.
    /// </summary>
    public int GetPaymentConfigCount()
    {
        return PaymentConfigDict.Keys.Count;
    }

    /// <summary>
    /// Lists only paymentConfigDict's values, matching GetPaymentConfigCount.
    /// </summary>
    public List<PaymentConfigData> GetPaymentConfigList()
    {
        return AllocHelper.CreateList<PaymentConfigData>(PaymentConfigDict.Values);
    }
    
    /// <summary>
    /// Downloads the shop XML from the resource root that Config.GetResServerPath picks for
    /// bDomainAddress, under Config/ with Config.strShopItemFullName and ".xml". Each call starts a
    /// new WWWLoader, and the result reaches OnLoadedComplete. OnLoadedError does nothing, so a
    /// failed download leaves the current data in place.
    /// </summary>
    public void FreshShopListFile(bool bDomainAddress)
    {
        string strUrlRoot = Config.GetResServerPath(bDomainAddress);
        string strFileName = API.StringHelper.StringBuilder(strUrlRoot ,"Config/" ,Config.strShopItemFullName, ".xml");
        
        VarStore varStore = VarStore.CreateVarStore();
        varStore.AddBool(bDomainAddress); 
       
        WWWLoader tLoader = new WWWLoader();
        tLoader.AddEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnLoadedComplete);
        tLoader.AddEventListener(DispatchEventDefine.PROGRESSEVENT_ERROR, OnLoadedError);
        tLoader.Load(strFileName);
        tLoader.Start();
    }
    protected static void OnLoadedError(BubbleEventBase bEvent)
    {}
    /// <summary>
    /// Hands the downloaded text to Config.SetShopList and reruns Init, which reparses only if
    /// Config.mstrShopData now differs from LastProduct. An event that is not a ProgressEvent, or
    /// whose data is not a WWW, is ignored.
    /// </summary>
    protected void OnLoadedComplete(BubbleEventBase bEvent)
    {
        ProgressEvent tEvent = bEvent as ProgressEvent;
        if (tEvent != null)
        {
            WWW loadedFileContent = tEvent.target.Data as WWW;
            if (loadedFileContent != null)
            {
                Config.SetShopList(loadedFileContent.text);
                Init();
            }
        }
    }
}

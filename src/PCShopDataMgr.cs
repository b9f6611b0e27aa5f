/*
 * Shop data manager for non-iOS builds: after the base rule load, it makes the table read from XML
 * the active payment table.
 */
using System;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.Launch;
using Civilization.Launch.Helpers;

public class PCShopDataMgr : ShopDataManager
{
    public PCShopDataMgr()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    protected override void LoadShopPayRule()
    {
        // With no pay rules loaded nothing runs, not even the base load, so paymentConfigDict
        // keeps whatever it held before.
        if (mPayRuleList.Count < 1)
        {
            return;
        }
        base.LoadShopPayRule();
        // On iPhone builds the active table stays as the base load left it.
        if (!LaunchInfo.bIPhone)
        {
            paymentConfigDict = xmlPaymentConfigDict;
        }
        else
        {
            return;
        }
    }
}

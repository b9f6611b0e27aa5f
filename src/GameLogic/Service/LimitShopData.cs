/*
 * Plain data record for one limited-time shop gift pack. It has only public fields and no
 * behaviour: other code fills the fields and reads them, and nothing here checks or converts any
 * value.
 */
using UnityEngine;
using System;

using Civilization.Core.Event;
using Civilization.Core.Var;

using Civilization.Launch.Event;

using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;

using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class LimitShopData
    {
        public int ID;//序号
        public string Name;//礼包名字
        public int Color;//字体颜色，0是白色，1是绿色
        public int Price;//礼包价格
        public string ItemID;//礼包ID
        public string ItemDesc;//礼包描述
        public int Type;//礼包类型
        /// <summary>
        /// The begin and end times are kept as raw strings, and nothing in this class parses them
        /// or compares them with each other.
        /// </summary>
        public string BeginTime;
        public string EndTime;
        public int Count;//剩余次数
        public bool Recommend;//是否是推荐
        public int Pop;//Pop等级
        public int DisCount;//折扣
        public int Priority;//优先级
        public int ReFresh;//刷新类型
        public string BgImage;//背景图片

    }

}

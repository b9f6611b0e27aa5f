/*
 * Parses one colon-separated config entry into Key, Min, Max, IsEnd and Reduce. Empty pieces are
 * dropped, and unless exactly five remain, as in 3:100:200:true:5, every property keeps its
 * default value.
 */
using System;
namespace Civilization.GameLogic.UI
{
    public class HeroExpCfg
    {
        public HeroExpCfg(string cfg)
        {
            if (!string.IsNullOrEmpty(cfg))
            {
                string[] cfgs = API.StringHelper.Split(cfg, ':', StringSplitOptions.RemoveEmptyEntries);
                if (cfgs != null && cfgs.Length == 5)
                {
                    Key = API.StringHelper.IntParse(cfgs[0], 0);
                    Min = API.StringHelper.IntParse(cfgs[1], 0);
                    Max = API.StringHelper.IntParse(cfgs[2], 0);
                    IsEnd = API.StringHelper.BoolParse(cfgs[3]);
                    Reduce = API.StringHelper.IntParse(cfgs[4], 0);
                }
            }
        }

        public int Key { get; private set; }
        public int Min { get; private set; }
        public int Max { get; private set; }
        public bool IsEnd { get; private set; }
        public int Reduce { get; private set; }
    }
}

/*
 * Computes the force-collect badge, with a count in RedNum, from the role's collect total, two
 * limits read from game config and the next free collect time. UpdateVaule runs once in Init and
 * on two bound role properties, while build-state changes of the resource factories call
 * ForceUpdate instead. Init reads the limits before the first UpdateVaule because both comparisons
 * depend on them.
 */
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.RedPoint
{
	public class ForceResRedPoint : BaseRedPoint
	{
	    /// <summary>
	    /// Upper bound on collects, parsed from the ForceCollectAll config string.
	    /// </summary>
	    private int mForceCollectAll;
	    /// <summary>
	    /// Number of free collects, parsed from the ForceCollectFree config string.
	    /// </summary>
	    private int mMaxFreeGetTime;
	    
		public ForceResRedPoint()
			: base(RedPointType.RED_TYPE_FORCERES)
		{
		}

		public override bool Init()
		{
	        mForceCollectAll = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectAll"));
	        mMaxFreeGetTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectFree"));
	        API.Role.BindProp("ForceCollectCount", UpdateVaule, false);
	        API.Role.BindProp("NextForceCollectTime", UpdateVaule, false);
	        API.Event.Add(EventDefine.OnBuildState_Change, OnBuildStateChange);
	        UpdateVaule();
			return true;
		}

	    private void OnBuildStateChange(ObjectEvent oEvent)
	    {
	        if (oEvent != null)
	        {
	            BuildType btype = (BuildType)oEvent.data.GetInt(0);
	            BuildState curSate = (BuildState)oEvent.data.GetInt(1);
	            if (BuildType.BUILD_TYPE_CROP_FAC == btype ||
	                BuildType.BUILD_TYPE_WOOD_FAC == btype ||
	                BuildType.BUILD_TYPE_METAL_FAC == btype ||
	                BuildType.BUILD_TYPE_STONE_FAC == btype ||
	                BuildType.BUILD_TYPE_SUB_CROP_FAC == btype ||
	                BuildType.BUILD_TYPE_SUB_WOOD_FAC == btype ||
	                BuildType.BUILD_TYPE_SUB_METAL_FAC == btype ||
	                BuildType.BUILD_TYPE_SUB_STONE_FAC == btype
	                )
	            {
	                ForceUpdate();
	            }
	        }
	    }

	    private void UpdateVaule()
	    {
	        // Example with limits 10 and 3: sum 2 with the time reached gives RedNum 2 and lit;
	        // sum 2 before the time gives 1 and unlit; sum 5 gives 1 and lit; sum 10 gives 0 and
	        // unlit.
	        RedNum = 0;
	        if (API.Role.ForceCollectSum < mForceCollectAll)//采集次数少于总次数
	        {
	            RedNum++;
	            if (API.Role.ForceCollectSum < mMaxFreeGetTime)//采集次数小于最大免费采集次数
	            {
	                // A zero or positive difference means the next free collect time has been
	                // reached.
	                if (API.GameTime.GetServerTimestamp - API.Role.GetNextForceCollectTime >= 0)//如果时间已到
	                {
	                    RedNum++;
	                    Value = true;
	                }
	                else
	                {
	                    Value = false;
	                }
	            }
	            else
	            {
	                Value = true;
	            }
	        }
	        else
	        {
	            Value = false;
	        }
	    }

		public override void Destroy()
		{
	        API.Role.UnBindProp("ForceCollectCount", UpdateVaule);
	        API.Role.UnBindProp("NextForceCollectTime", UpdateVaule);
	        API.Event.Remove(EventDefine.OnBuildState_Change, OnBuildStateChange);
			base.Destroy();
		}
	}
}

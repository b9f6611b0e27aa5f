namespace Civilization.GameLogic.Service
{
	public enum InFormType
	{
		/// <summary>
		/// Implicit values: BrushScreen is 1 and Default is 4.
		/// </summary>
		None = 0,
		BrushScreen,	//刷屏通知
		UsePlug,		//使用插件
		PublishAdv,		//发布广告
		Default,		//默认
	}
}

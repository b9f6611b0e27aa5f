namespace Civilization.Logic.InnerCity.AI
{
    /* 启用InCity 所有角色行为状态
     * PlayAnimation 播放动画
     * PlayAudio 播放声音
     * PlayEffect 播放特效
     * Talk 对话*/

    public enum ActionType
    {
        /// <summary>
        /// Every value is explicit, 0 to 4, so they keep their numbers if reordered.
        /// </summary>
        PlayAnimation = 0,
        PlayAudio = 1,
        PlayEffect = 2,
        Talk = 3,
        Speek=4,
    }
}

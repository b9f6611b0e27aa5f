/*
 * Plain data holder for one assistant skill slot, passed from list cells to AssistSkillItem and on
 * to AssistSkillInfoPanel through a VarStore.
 */
using UnityEngine;
using Civilization.GameLogic.View.Item;
using static Civilization.GameLogic.Define.HeroAssistDef;
namespace Civilization.GameLogic.UI
{
    public class AssistSkillItemData
    {
         /// <summary>
         /// 当前助理类型
         /// </summary>
        public AssistJobType ajJob;
        /// <summary>
        /// 等级
        /// </summary>
        public int level;
        /// <summary>
        /// 技能Id
        /// </summary>
        public int skillId;
        /// <summary>
        /// 显示特效
        /// </summary>
        public bool showEffect;

        /// <summary>
        /// Arguments come in the order id, level, job, so skillId is first even though level is
        /// assigned first. showEff defaults to no effect.
        /// </summary>
        public AssistSkillItemData(int id, int l, AssistJobType job, bool showEff = false)
        {
            level = l;
            skillId = id;
            ajJob = job;
            showEffect = showEff;
        }
    }
}

/*
 * Dialog node subtype adding no behavior; its tree and ID go straight to the base.
 */
using UnityEngine;

namespace Civilization.GameLogic
{
    //任务
    public class CDialogTaskConditionNode : CDialogNode
    {
        public CDialogTaskConditionNode(CDialogTree dialogTree, int dialogID) :
            base(dialogTree, dialogID)
        {
        }
    }
}

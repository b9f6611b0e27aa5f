/*
 * Dialog node subtype whose constructor just hands the tree and ID to the base.
 */
using UnityEngine;

namespace Civilization.GameLogic
{
    //条件
    public class CDialogConditionNode : CDialogNode
    {
        public CDialogConditionNode(CDialogTree dialogTree, int dialogID) :
            base(dialogTree, dialogID)
        {
        }
    }
}

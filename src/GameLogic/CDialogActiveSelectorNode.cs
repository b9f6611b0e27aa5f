/*
 * Dialog node subtype that defers both construction and DoAction wholly to the base node.
 */
using UnityEngine;

namespace Civilization.GameLogic
{
    //激活选择节点
    public class CDialogActiveSelectorNode : CDialogNode
    {
        public CDialogActiveSelectorNode(CDialogTree dialogTree, int dialogID) :
            base(dialogTree, dialogID)
        {
        }


        /// <summary>
        /// Passes nextDialogNode by ref so the base call can replace the caller's node.
        /// </summary>
        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            return base.DoAction(dialogID , ref nextDialogNode);
        }
    }
}

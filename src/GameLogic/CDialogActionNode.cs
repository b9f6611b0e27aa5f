/*
 * Dialog node subtype that only forwards its tree and ID to the base constructor.
 */
using UnityEngine;

namespace Civilization.GameLogic
{
    //动作
    public class CDialogActionNode : CDialogNode
    {
        public CDialogActionNode(CDialogTree dialogTree, int dialogID) :
            base(dialogTree, dialogID)
        {
        }
    }
}

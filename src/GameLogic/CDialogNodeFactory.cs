/*
 * Turns a dialog ID into a runtime dialog node. It looks the ID up in the dialog table loaded
 * through the XML serializer, picks the node subclass from the record's nodeType, and passes the
 * owning tree and the ID on to that subclass's constructor.
 */
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic
{
    public static class CDialogNodeFactory
    {
        public static CDialogNode CreateNode(CDialogTree dialogTree , int dialogID)
        {
            CDialogNode cPart = null;
            // If the dialog table is not available, no node is built and null is returned.
            DCDialogSer cSer = API.Serial.GetXmlSerializer<DCDialogSer>();
            if(cSer != null)
            {
                DCDialogInfo cInfo = cSer.GetByID(dialogID);
                
                // An ID with no record also yields null, so callers must check the result before
                // using it.
                if (cInfo != null)
                {
                    switch (cInfo.nodeType)
                    {
                        case CDialogNode.NodeType.TradeSelectorNode:
                            cPart = new TradeSelectorNode(dialogTree, dialogID);
                            break;
                        case CDialogNode.NodeType.AutoSelectorHaveTradeNode:
                            cPart = new AutoSelectorHaveTradeNode(dialogTree, dialogID);
                            break;
                        case CDialogNode.NodeType.ActionQueryTaskNode:
                            cPart = new ActionQueryTaskNode(dialogTree, dialogID);
                            break;
                        case CDialogNode.NodeType.ActionAcceptTaskNode:
                            cPart = new ActionAcceptTaskNode(dialogTree, dialogID);
                            break;
                        case CDialogNode.NodeType.ActionSubmitTaskNode:
                            cPart = new ActionSubmitTaskNode(dialogTree, dialogID);
                            break;
                        case CDialogNode.NodeType.ActionGoToTaskNode:
                            cPart = new ActionGoToTaskNode(dialogTree, dialogID);
                            break;
                        case CDialogNode.NodeType.ActionTradeExchangeCond:
                            cPart = new ActionTradeExchangeCondNode(dialogTree, dialogID);
                            break;
                        // Any node type without its own case, including ActiveSelectorNode itself,
                        // becomes a CDialogActiveSelectorNode.
                        case CDialogNode.NodeType.ActiveSelectorNode:
                        default:
                            cPart = new CDialogActiveSelectorNode(dialogTree, dialogID);
                            break;
                    }   
                }
            }
            // Null here means the serializer or the record was missing, never an unknown node
            // type.
            return cPart;
        }
    }
}

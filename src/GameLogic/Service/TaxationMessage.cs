/*
 * Sub-message codes and taxation kinds that FreeTaxationPanelService writes as the first two ints
 * of its taxation requests.
 */
namespace Civilization.GameLogic.Service
{
    public class TaxationMessage
    {
        public enum TAXATION_TYPE
        {
            TAXATION_TYPE_FREE = 1,
            TAXATION_TYPE_NOW = 2,
        }

        //C2S
        public enum C2S_SUB_MSG
        {
            C2S_SUB_MSG_TAXATION = 1,
            C2S_SUB_MSG_DECREE = 2,
            C2S_SUB_MSG_GET_TAXTION = 3,
        }
    }
}

/*
 * Row data for the condition list: display text and whether it holds.
 */
namespace Civilization.GameLogic.UI
{
    public class DeclaCondData
    {
        public string desc;
        public bool cond;

        public DeclaCondData()
        {
        }
    }
}

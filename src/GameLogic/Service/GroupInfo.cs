/*
 * Plain record of a group: group name, a name, a manager name and a number.
 */
namespace Civilization.GameLogic.Service
{
    public class GroupInfo
    {
        public string GroupName;
        public string Name;
        public string ManagerName;
        public int Number;
    }
}

using Civilization.GameLogic.Manager;

namespace Civilization.Launch.Define
{
    public class LogicDefine
    {
        /// <summary>
        /// The server's world type as the role's WorldType property gives it.
        /// </summary>
        public static class E_SvrType
        {
            public const int Normal = (int)RolePropertyManager.WorldTypeDefine.OldWorld1;
            public const int Oldland = (int)RolePropertyManager.WorldTypeDefine.OldWorld2;
        }
    }
}

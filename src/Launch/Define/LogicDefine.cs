namespace Civilization.Launch.Define
{
    public class LogicDefine
    {
        /// <summary>
        /// The server's world type as the role's WorldType property gives it: the numbers of
        /// RolePropertyManager.WorldTypeDefine.OldWorld1 and OldWorld2.
        /// </summary>
        public static class E_SvrType
        {
            public const int Normal = 0;
            public const int Oldland = 1;
        }
    }
}

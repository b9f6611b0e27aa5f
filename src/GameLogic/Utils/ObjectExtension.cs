namespace Civilization.GameLogic.Utils
{
    public static class ObjectExtension
    {
        /// <summary>
        /// True while the object exists: a destroyed Unity object counts as null.
        /// </summary>
        public static bool IsNotNull(this UnityEngine.Object obj)
        {
            return obj != null;
        }
    }
}

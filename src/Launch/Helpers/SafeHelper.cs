namespace Civilization.Launch.Helpers
{
    public static class SafeHelper
    {
        /// <summary>
        /// Whether a callback's target may still be called: false only for a Unity object that has
        /// been destroyed. A static callback has no target and is valid.
        /// </summary>
        public static bool IsTargetValid(object target)
        {
            UnityEngine.Object unityObject = target as UnityEngine.Object;
            if (!ReferenceEquals(unityObject, null))
            {
                return unityObject != null;
            }
            return true;
        }
    }
}

/*
 * A scene-level service manager that adds nothing to the base lifecycle handling.
 */
namespace Civilization.GameLogic.Service
{
    public class SceneServiceManager : ServiceBaseManager
    {
        public SceneServiceManager()
        {
        }

        public override void Init()
        {
            base.Init();
        }
    }
}

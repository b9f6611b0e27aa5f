using UnityEngine.SceneManagement;

namespace Civilization
{
    /// <summary>
    /// The application as a whole. Resetting it starts the game over from its first scene, where
    /// GameStartInit runs the launch again (settings, language, content check and login).
    /// </summary>
    public class App
    {
        private static App mInstance = new App();

        public static App Instance
        {
            get { return mInstance; }
        }

        public void ResetApp()
        {
            SceneManager.LoadScene(0);
        }
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Civilization.Core.Helpers;
using Civilization.Core.InvertToLaunchDelegate;
using Civilization.GameLogic.Guide;
using Civilization.Launch.Utils;
//游戏启动脚本

public class GameStartInit : MonoBehaviour
{
    void Start()
    {
        // The launch layer sets the platform, the language and the settings before anything reads
        // them.
        ConfigUpdater.LoadLaunchSettings();

        // The helpers come first, the game's managers in the same frame, then the helpers load.
        Helper.Create();
        Civilization.GameLogic.API.Create();
        Helper.Load();

        InvertToLaunchDelegate.Instance.SetDelegate();

        // The updater checks the content, loads the game's data and switches to the first scene.
        gameObject.AddComponent<Updater>();
    }

    private void Update()
    {
        
    }
}

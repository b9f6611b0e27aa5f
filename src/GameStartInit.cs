using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
//游戏启动脚本

public class GameStartInit : MonoBehaviour
{
    void Start()
    {
    }

    private void Update()
    {
        
    }
}

/*
 * When Config.bDisplayFps is true at Awake, draws the current and average FPS in red through IMGUI
 * near the bottom of the screen. While the static KeyBoard flag is true, pressing F1 or F4 calls
 * Helper.GUI.TurnRendering.
 */
using Civilization.Launch.Utils;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class ShowFps : MonoBehaviour
{
    public static int MouseSpeed = 1;
    GUIStyle fontStyle;
    bool showFps;
    public static  bool KeyBoard;

    void Awake()
    {
        // Checked only once, at Awake. Changing the config later does not show or hide the
        // counter.
        if (Config.bDisplayFps)
        {
            showFps = true;
            fontStyle = new GUIStyle();
            fontStyle.normal.background = null;
            fontStyle.normal.textColor = new Color(1f, 0f, 0f);
            fontStyle.fontSize = 20;
        }
    }
    void OnGUI()
    {
        if (showFps)
        {
            string fpsText = API.StringHelper.StringBuilder("FPS:", API.GameTime.GameFPS, "AVG:", API.GameTime.AverageGameFps);
            // Pushes the label down so it sits 60 pixels above the bottom edge.
            GUILayout.Space(Screen.height - 60);
            GUILayout.Label(fpsText, fontStyle, GUILayout.MinWidth(100), GUILayout.MinHeight(50));
        }
    }

    void Update()
    {
        // KeyBoard is static, so one assignment affects every ShowFps instance.
        if (KeyBoard)
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                Civilization.Core.Helpers.Helper.GUI.TurnRendering();
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                Civilization.Core.Helpers.Helper.GUI.TurnRendering();
            }
        }
    }

}

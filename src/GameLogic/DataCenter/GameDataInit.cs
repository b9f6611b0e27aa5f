using System;
using Civilization.GameLogic.LoadUtils;

namespace Civilization.GameLogic.DataCenter
{
    /// <summary>
    /// Loads the game's data once the content is up to date: the table index, then the texts one
    /// step after another through a ConfigLoader, then the sounds (with the player's saved sound
    /// settings) and the effects, and then reports done.
    /// </summary>
    public class GameDataInit
    {
        public void Init(Action onComplete)
        {
            API.Serial.Init();
            ConfigLoader loader = new ConfigLoader();
            API.Text.Init(loader);
            loader.StartLoader(() =>
            {
                API.Sound.Init(API.Setting.MusicState, API.Setting.MusicVolume, API.Setting.SoundState, API.Setting.SoundVolume);
                API.Effect.Init();
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
}

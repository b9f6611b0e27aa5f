/*
 * Plays background music, ambience, UI sounds and one-shot sounds attached to objects through FMOD
 * Studio. Which bank and event path each sound id uses comes from a sound table. Init stores the
 * switch and volume settings, then starts three independent async loads: the sound table and the
 * two master banks. Volumes reach the SFX and Music VCAs only after both master banks are loaded.
 * Each play request looks up its id; if the named bank is already loaded it plays at once,
 * otherwise the bank is loaded async and a matching callback finishes the work using the
 * SoundsInfo passed through a VarStore. The music, ambience and latest UI instances stay in fields
 * so later calls can pause, resume, set parameters on or stop them, and id-based requests do
 * nothing until the table has loaded.
 */
using FMODUnity;
using FMOD;
using FMOD.Studio;
using UnityEngine;
using System;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Manager
{
    //sound管理器
    public class SoundManager
    {
        /// <summary>
        /// Set only by OnSerializerLoaded and null until that async load delivers a SoundsInfo
        /// table; the play, stop, pause and resume paths check it first, while Destroy uses it
        /// directly and so expects the table to have loaded.
        /// </summary>
        private SoundsSerializer serializer;
        //音效的声音大小和bgm声音大小应该分开来控制
        private bool m_bgmusicActive = true;           //背景声音开关
        /// <summary>
        /// The two switches are independent: m_soundActive gates ambience as well as UI and object
        /// sounds, and m_bgmusicActive gates only music.
        /// </summary>
        private bool m_soundActive = true;             //音效开关
        /// <summary>
        /// Volumes are kept while a switch is off so the setters can restore them to the VCA when
        /// the switch comes back on; Init replaces the defaults of 1.
        /// </summary>
        private float m_bgmusicvolume = 1;
        private float m_soundvolume = 1;
        //bgm需要用到的两个Bank
        private const string Master_Bank = "Master_Bank";
        /// <summary>
        /// Init requests both banks, and OnBankLoadComplete checks both names with HasBankLoaded
        /// before applying volumes.
        /// </summary>
        private const string Master_Bank_Strings = "Master_Bank.strings";
        /// <summary>
        /// FMOD Studio VCA paths, looked up with RuntimeManager.GetVCA each time a volume is
        /// applied; if the lookup is not valid the volume change is skipped without a warning.
        /// </summary>
        private const string CVA_KEY_SFX = "vca:/Vol_SFX";
        private const string CVA_KEY_MUSIC = "vca:/Vol_Music";
        //bgm和amb的声音源
        private FMOD.Studio.EventInstance backgroundMusicEvent;
        /// <summary>
        /// Ambience instance for the current scene; it is controlled by m_soundActive rather than
        /// by a switch of its own.
        /// </summary>
        private FMOD.Studio.EventInstance backgroundAmbEvent;
        /// <summary>
        /// Holds only the most recently started UI sound, so StopUIAudio, PauseUIAudio and
        /// ResumeUIAudio act on that one alone.
        /// </summary>
        private FMOD.Studio.EventInstance curUISound;

        public SoundManager()
        {
           
        }
        /// <summary>
        /// Call before any play request; it starts no playback itself, and music needs a later
        /// PlayBGAndAmbSound or switch change once the table has arrived.
        /// </summary>
        public void Init(bool MusicActive, float MusicVolume, bool soundActive, float SoundVolume)
        {
            // The settings are stored before the loads start because the bank callback reads these
            // fields to push volumes to the VCAs.
            m_bgmusicActive = MusicActive;
            m_soundActive = soundActive;
            m_bgmusicvolume = MusicVolume;
            m_soundvolume = SoundVolume;
           // The three loads complete independently and in any order; nothing here waits for them.
           API.Serial.GetSerializerAsync<SoundsSerializer>(OnSerializerLoaded);
             Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.Sound_Path, Master_Bank), OnBankLoadComplete);
            // Both banks share one callback, which applies volumes only on whichever of the two
            // finishes second.
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.Sound_Path, Master_Bank_Strings), OnBankLoadComplete);
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            // release lets FMOD destroy each instance once it stops, and clearHandle drops the
            // handle so isValid on these fields reports false afterwards.
            backgroundMusicEvent.release();
            backgroundMusicEvent.clearHandle();
            backgroundAmbEvent.release();
            backgroundAmbEvent.clearHandle();
            serializer.Destroy();
        }

        /// <summary>
        /// 设置游戏音效声音的开关
        /// </summary>
        public void SetGameSFXActive(bool active)
        {
            // Order matters in both branches: turning on sets the flag before PlayAmbSound because
            // that method returns early while m_soundActive is false, and turning off stops
            // ambience before clearing the flag because StopAmbSound checks it too.
            if (active)
            {
                m_soundActive = active;
                PlayAmbSound();
                // Switching on restores the stored m_soundvolume, so a volume chosen while muted
                // takes effect here.
                VCA _SFXVCA = RuntimeManager.GetVCA(CVA_KEY_SFX);
                if (_SFXVCA.isValid())
                {
                    FMOD.RESULT result = _SFXVCA.setVolume(m_soundvolume);
                    if (result != FMOD.RESULT.OK)
                    {
                        LogHelper.LogWarning("SoundManager::SetGameSFXVolume failed. Result = ", result);
                    }
                }
            }
            else
            {
                StopAmbSound();
                VCA _SFXVCA = RuntimeManager.GetVCA(CVA_KEY_SFX);
                if (_SFXVCA.isValid())
                {
                    // Muting sets the VCA to 0 while m_soundvolume keeps its value for the next
                    // switch-on.
                    FMOD.RESULT result = _SFXVCA.setVolume(0);
                    if (result != FMOD.RESULT.OK)
                    {
                        LogHelper.LogWarning("SoundManager::SetGameSFXVolume failed. Result = ", result);
                    }
                }
                m_soundActive = active;
            }

        }

        /// <summary>
        /// 设置游戏背景音乐声音的开关
        /// </summary>
        public void SetGameMusicActive(bool active)
        {
            // Same ordering as the SFX switch: the flag is raised before PlayBGSound and lowered
            // only after StopBGSound, since both check m_bgmusicActive.
            if (active)
            {
                m_bgmusicActive = active;
                PlayBGSound();
                VCA _MusicVCA = RuntimeManager.GetVCA(CVA_KEY_MUSIC);
                if (_MusicVCA.isValid())
                {
                    FMOD.RESULT result = _MusicVCA.setVolume(m_bgmusicvolume);
                    if (result != FMOD.RESULT.OK)
                    {
                        LogHelper.LogWarning("SoundManager::SetGameMusicVolume failed. Result = ", result);
                    }
                }
            }
            else
            {
                StopBGSound();
                VCA _MusicVCA = RuntimeManager.GetVCA(CVA_KEY_MUSIC);
                if (_MusicVCA.isValid())
                {
                    FMOD.RESULT result = _MusicVCA.setVolume(0);
                    if (result != FMOD.RESULT.OK)
                    {
                        LogHelper.LogWarning("SoundManager::SetGameMusicVolume failed. Result = ", result);
                    }
                }
                m_bgmusicActive = active;
            }
        }

        /// <summary>
        /// 设置游戏音效声音的大小
        /// </summary>
        public void SetGameSFXVolume(float volume)
        {
            // The value is always stored but reaches the VCA only while the switch is on; for
            // example SetGameSFXVolume(0.4) while muted leaves the VCA at 0 and stores 0.4 for
            // SetGameSFXActive(true).
            m_soundvolume = volume;
            if (m_soundActive)
            {
                VCA _SFXVCA = RuntimeManager.GetVCA(CVA_KEY_SFX);
                if (_SFXVCA.isValid())
                {
                    FMOD.RESULT result = _SFXVCA.setVolume(volume);
                    if (result != FMOD.RESULT.OK)
                    {
                        LogHelper.LogWarning("SoundManager::SetGameSFXVolume failed. Result = ", result);
                    }
                }
            }
        }

        /// <summary>
        /// 设置游戏背景音乐声音的大小
        /// </summary>
        public void SetGameMusicVolume(float volume)
        {
            // Same rule as SetGameSFXVolume: the stored music volume changes even while music is
            // off, and the VCA changes only while it is on.
            m_bgmusicvolume = volume;
            if (m_bgmusicActive)
            {
                VCA _MusicVCA = RuntimeManager.GetVCA(CVA_KEY_MUSIC);
                if (_MusicVCA.isValid())
                {
                    FMOD.RESULT result = _MusicVCA.setVolume(volume);
                    if (result != FMOD.RESULT.OK)
                    {
                        LogHelper.LogWarning("SoundManager::SetGameMusicVolume failed. Result = ", result);
                    }
                }
            }
        }

        /// <summary>
        /// Shared callback for both master banks: each call loads its own bank, and only the call
        /// that finds both loaded re-applies the stored volumes. The setters still honour the
        /// switches, so a disabled channel is not raised here.
        /// </summary>
        private void OnBankLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            TextAsset eventRefBankAsset = oAsset as TextAsset;
            if (eventRefBankAsset != null)
            {
                RuntimeManager.LoadBank(eventRefBankAsset);
                // Example: if the strings bank arrives first, this test fails and nothing is
                // applied; when Master_Bank then arrives, both names are loaded and both volumes
                // are pushed.
                if (RuntimeManager.HasBankLoaded(Master_Bank) && RuntimeManager.HasBankLoaded(Master_Bank_Strings))
                {
                    SetGameMusicVolume(m_bgmusicvolume);
                    SetGameSFXVolume(m_soundvolume);
                }
                Helper.Asset.UnLoadAsset(eventRefBankAsset);
            }
            else
            {
                LogHelper.LogWarning("SoundManager::OnBankLoadComplete failed. strFileName = ", strFileName);
            }
        }

        /// <summary>
        /// Accepts only a SoundsInfo table; any other serializer leaves the field null, so id-based
        /// playback keeps logging or skipping.
        /// </summary>
        private void OnSerializerLoaded(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            SoundsSerializer sSerial = serializer as SoundsSerializer;
            if (sSerial != null)
            {
                this.serializer = sSerial;
            }
            else
            {
                LogHelper.LogWarning("SoundManager::OnSerializerLoaded failed. strSerializerName = ", strSerializerName);
            }
        }

        /// <summary>
        ///  播放
        /// </summary>
        /// <param name="audioSource"></param>
        private void Play(ref FMOD.Studio.EventInstance audioSource)
        {
            // 播放声音，释放声音时设置是否渐弱
            if (audioSource.isValid())
            {
                // start is followed at once by release; FMOD keeps a released instance playing and
                // destroys it when it stops. The field's handle therefore stays valid only while
                // the sound is alive, which the same-path checks in PlayBGSound and PlayAmbSound
                // rely on.
                RESULT play = audioSource.start();
                if (play != FMOD.RESULT.OK)
                {
                    LogHelper.LogWarning("SoundManager::Play start failed. Result = ", play);
                }
                RESULT release = audioSource.release();
                if (release != FMOD.RESULT.OK)
                {
                    LogHelper.LogWarning("SoundManager::Play release failed. Result = ", release);
                }
            }

        }
        /// <summary>
        /// 设置paramter的值，另一种调用方法，就是事先定义好step为离散值
        /// </summary>
        /// <param name="audioSource"></param>
        /// <param name="key">参数名，需要知盯蚁细的</param>
        /// <param name="value">参数的值</param>
        private void SetParameterValue(ref FMOD.Studio.EventInstance audioSource, string key, float value)
        {
            if (audioSource.isValid())
            {
                // key must name a parameter defined on the event; an unknown name yields a non-OK
                // result, which is logged rather than thrown.
                RESULT result = audioSource.setParameterByName(key, value);
                if (result != FMOD.RESULT.OK)
                {
                    LogHelper.LogWarning("SoundManager::SetParameterValue failed. Result = ", result);
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void Stop(ref FMOD.Studio.EventInstance audioSource, FMOD.Studio.STOP_MODE _MODE)
        {
            if (audioSource.isValid())
            {
                // Callers choose the mode: background and ambience stop with ALLOWFADEOUT so the
                // event can fade, UI sounds with IMMEDIATE.
                RESULT stop = audioSource.stop(_MODE);
                if (stop != FMOD.RESULT.OK)
                {
                    LogHelper.LogWarning("SoundManager::Stop stop failed. Result = ", stop);
                }
                RESULT release = audioSource.release();
                // The instance is passed by ref, so clearHandle resets the caller's field itself.
                // Later Stop, Pause or Resume calls on it then do nothing, and the play paths
                // create a fresh instance.
                audioSource.clearHandle();
                if (release != FMOD.RESULT.OK)
                {
                    LogHelper.LogWarning("SoundManager::Stop release failed. Result = ", release);
                }
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        private void Resume(ref FMOD.Studio.EventInstance audioSource)
        {
            if (audioSource.isValid())
            {
                // Unlike Pause, no playback state is checked before unpausing.
                RESULT result = audioSource.setPaused(false);
                if (result != FMOD.RESULT.OK)
                {
                    LogHelper.LogWarning("SoundManager::Resume failed. Result = ", result);
                }
            }

        }
        /// <summary>
        /// 暂停
        /// </summary>
        private void Pause(ref FMOD.Studio.EventInstance audioSource)
        {
            if (audioSource.isValid())
            {
                PLAYBACK_STATE _STATE;
                audioSource.getPlaybackState(out _STATE);
                RESULT result = audioSource.getPlaybackState(out _STATE);
                if (result == FMOD.RESULT.OK)
                {
                    // Only an instance in PLAYING state is paused; instances that are starting,
                    // stopping or stopped are left alone.
                    if (_STATE == PLAYBACK_STATE.PLAYING)
                    {
                        RESULT pauseResult = audioSource.setPaused(true);
                        if (pauseResult != FMOD.RESULT.OK)
                        {
                            LogHelper.LogWarning("SoundManager::Resume setPaused failed. Result = ", pauseResult);
                        }
                    }
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::Resume getPlaybackState failed. Result = ", result);
                }
            }

        }

        //播放背景音乐的入口，需要判断数据是否有效
        private void PlayAmbSound()
        {
            // Runs only while sound effects are on; if there is no table or the current scene has
            // no ambience id, it returns without a warning.
            if (m_soundActive)
            {
                string bgMusic = string.Empty;
                string amb_sound = string.Empty;
                GetBgSoundClip(ref bgMusic, ref amb_sound);
                if (!string.IsNullOrEmpty(amb_sound) && serializer != null)
                {
                    // GetSoundInfo gives null for an id not in the table, which is logged below.
                    SoundsInfo sInfo = serializer.GetSoundInfo(amb_sound);
                    if (sInfo != null)
                    {
                        if (!string.IsNullOrEmpty(sInfo.bank))
                        {
                            // If the ambience instance is still alive and its event path equals
                            // sInfo.clip, that ambience is already playing and is not restarted.
                            // This match only holds when clip stores the full event path that
                            // getPath returns.
                            if (backgroundAmbEvent.isValid())
                            {
                                FMOD.Studio.EventDescription evDescription;
                                RESULT evut = backgroundAmbEvent.getDescription(out evDescription);
                                if (evut == FMOD.RESULT.OK)
                                {
                                    string soundPath = string.Empty;
                                    RESULT pathResult = evDescription.getPath(out soundPath);
                                    if (pathResult == FMOD.RESULT.OK && soundPath == sInfo.clip)
                                    {
                                        return;
                                    }
                                }
                            }
                            // With the bank loaded, the instance is created and started at once.
                            // Otherwise the SoundsInfo travels in a VarStore to
                            // OnBGAmbAudioSourceLoadComplete, which loads the bank and then
                            // creates and plays the instance.
                            if (RuntimeManager.HasBankLoaded(sInfo.bank))
                            {
                                backgroundAmbEvent = RuntimeManager.CreateInstance(sInfo.clip);
                                Play(ref backgroundAmbEvent);
                            }
                            else
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(sInfo);
                                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.Sound_Path, sInfo.bank), OnBGAmbAudioSourceLoadComplete, varStore);
                            }
                        }
                        else
                        {
                            LogHelper.LogWarning("SoundManager::PlayBGSound ambSound = ", amb_sound, " failed , because bank is empty");
                        }
                    }
                    else
                    {
                        LogHelper.LogWarning("SoundManager::PlayBGSound not found ambSound = ", amb_sound);
                    }
                }
            }
        }
        //停止背景音乐的入口，需要判断数据是否有效
        private void StopAmbSound()
        {
            // Acts only while the flag is still set, which is why SetGameSFXActive clears
            // m_soundActive after calling this.
            if (m_soundActive)
            {
                if (serializer != null)
                {
                    Stop(ref backgroundAmbEvent, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::StopBGSound serializer is null.");
                }
            }

        }

        private void OnBGAmbAudioSourceLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // The switch is checked again because sound may have been turned off while the bank
            // was loading; if so, the callback does nothing at all.
            if (m_soundActive)
            {
                if (oAsset != null)
                {
                    TextAsset eventRefBankAsset = oAsset as TextAsset;
                    if (eventRefBankAsset != null)
                    {
                        RuntimeManager.LoadBank(eventRefBankAsset);
                        // Reads back the SoundsInfo that PlayAmbSound stored to get the event path
                        // to instantiate.
                        SoundsInfo soundInfo = varStore.GetObject() as SoundsInfo;
                        backgroundAmbEvent = RuntimeManager.CreateInstance(soundInfo.clip);
                        Play(ref backgroundAmbEvent);
                        Helper.Asset.UnLoadAsset(eventRefBankAsset);
                    }
                }
            }
        }
        //播放背景音乐的入口，需要判断数据是否有效
        private void PlayBGSound()

        {
            // Mirrors PlayAmbSound for music, except that a missing table is logged and every
            // scene has a music id.
            if (m_bgmusicActive)
            {
                if (serializer != null)
                {
                    string bgMusic = string.Empty;
                    string amb_sound = string.Empty;
                    GetBgSoundClip(ref bgMusic, ref amb_sound);
                    SoundsInfo sInfo = serializer.GetSoundInfo(bgMusic);
                    if (sInfo != null)
                    {
                        if (!string.IsNullOrEmpty(sInfo.bank))
                        {
                            if (backgroundMusicEvent.isValid())
                            {
                                FMOD.Studio.EventDescription evDescription;
                                RESULT evut = backgroundMusicEvent.getDescription(out evDescription);
                                if (evut == FMOD.RESULT.OK)
                                {
                                    string soundPath = string.Empty;
                                    RESULT pathResult = evDescription.getPath(out soundPath);
                                    // Same alive-and-same-path check as for ambience, so moving
                                    // between scenes that share music keeps the track playing
                                    // without a restart.
                                    if (pathResult == FMOD.RESULT.OK && soundPath == sInfo.clip)
                                    {
                                       
                                        return;
                                    }
                                }
                            }
                            if (RuntimeManager.HasBankLoaded(sInfo.bank))
                            {
                                backgroundMusicEvent = RuntimeManager.CreateInstance(sInfo.clip);
                                Play(ref backgroundMusicEvent);
                            }
                            else
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(sInfo);
                                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.Sound_Path, sInfo.bank), OnBGAudioSourceLoadComplete, varStore);
                            }
                        }
                        else
                        {
                            LogHelper.LogWarning("SoundManager::PlayBGSound soundId = ", bgMusic, " failed , because bank is empty");
                        }
                    }
                    else
                    {
                        LogHelper.LogWarning("SoundManager::PlayBGSound not found soundId = ", bgMusic);
                    }
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::PlayBGSound serializer is null.");
                }
            }
        }

        /// <summary>
        /// Maps the current scene type to table ids. Ambience is set only for MainCityScene and the
        /// default case, so Login, Fight and CreatScene leave amb_sound as the caller's empty
        /// string and PlayAmbSound skips them.
        /// </summary>
        private void GetBgSoundClip(ref string bgMusic, ref string amb_sound)
        {
            SceneManager.SceneType scene = API.Scene.CurSceneType;
            switch (scene)
            {
                case SceneManager.SceneType.LoginScene:
                    bgMusic = "Login";
                    break;
                case SceneManager.SceneType.FightScene:
                    bgMusic = "Fight";
                    break;
                case SceneManager.SceneType.MainCityScene:
                    bgMusic = "MainCity";
                    amb_sound = "AmbInMain";
                    break;
                case SceneManager.SceneType.CreatScene:
                    bgMusic = "CreateRole";
                    break;
                // Any scene type not listed above falls back to Main music and AmbMain ambience.
                default:
                    bgMusic = "Main";
                    amb_sound = "AmbMain";
                    break;
            }
        }
        private void OnBGAudioSourceLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // Rechecked because music may have been switched off while the bank was loading.
            if (m_bgmusicActive)
            {
                if (oAsset != null)
                {
                    TextAsset eventRefBankAsset = oAsset as TextAsset;
                    if (eventRefBankAsset != null)
                    {
                        RuntimeManager.LoadBank(eventRefBankAsset);
                        SoundsInfo soundInfo = varStore.GetObject() as SoundsInfo;
                        backgroundMusicEvent = RuntimeManager.CreateInstance(soundInfo.clip);
                        Play(ref backgroundMusicEvent);
                        Helper.Asset.UnLoadAsset(eventRefBankAsset);
                    }
                }
            }
        }

        /// <summary>
        /// One parameter name and value goes to both the music and the ambience instance, each
        /// gated by its own switch; an instance without that parameter only logs a warning.
        /// </summary>
        public void SetBGSoundParamter(string key, float value)
        {
            if (m_bgmusicActive)
            {
                SetParameterValue(ref backgroundMusicEvent, key, value);
            }
            if (m_soundActive)
            {
                SetParameterValue(ref backgroundAmbEvent, key, value);
            }
        }
        /// <summary>
        /// 暂停BGEvent
        /// </summary>
        public void PauseBGSound()
        {
            // Music and ambience are gated separately by their own switches; each enabled branch
            // also needs the sound table and only logs when it is missing.
            if (m_bgmusicActive)
            {
                if (serializer != null)
                {
                    Pause(ref backgroundMusicEvent);
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::PauseBGSound serializer is null.");
                }
            }
            if (m_soundActive)
            {
                if (serializer != null)
                {
                    Pause(ref backgroundAmbEvent);
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::PauseBGSound serializer is null.");
                }
            }

        }
        /// <summary>
        /// 恢复BGEvent
        /// </summary>
        public void ResumeBGSound()
        {
            // Same gating as PauseBGSound, with the table required for each enabled branch.
            if (m_bgmusicActive)
            {
                if (serializer != null)
                {
                    Resume(ref backgroundMusicEvent);
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::ResumeBGSound serializer is null.");
                }
            }
            if (m_soundActive)
            {
                if (serializer != null)
                {
                    Resume(ref backgroundAmbEvent);
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::ResumeBGSound serializer is null.");
                }
            }

        }

        /// <summary>
        /// 停止BGSound
        /// </summary>
        private void StopBGSound()
        {
            // Fades music out; SetGameMusicActive calls this before clearing m_bgmusicActive
            // because this check would otherwise skip the stop.
            if (m_bgmusicActive)
            {
                if (serializer != null)
                {
                    Stop(ref backgroundMusicEvent, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::StopBGSound serializer is null.");
                }
            }

        }

        /// <summary>
        /// Each call creates a new instance and overwrites curUISound; earlier UI sounds play to
        /// their end because Play has already released them.
        /// </summary>
        public void PlayUIAudio(string soundId)
        {
            if (m_soundActive)
            {
                if (serializer != null)
                {
                    SoundsInfo sInfo = serializer.GetSoundInfo(soundId);
                    if (sInfo != null)
                    {
                        if (!string.IsNullOrEmpty(sInfo.bank))
                        {
                            if (RuntimeManager.HasBankLoaded(sInfo.bank))
                            {
                                curUISound = RuntimeManager.CreateInstance(sInfo.clip);
                                Play(ref curUISound);
                            }
                            else
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(sInfo);
                                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.Sound_Path, sInfo.bank), OnUIAudioSourceLoadComplete, varStore);
                            }
                        }
                        else
                        {
                            LogHelper.LogWarning("SoundManager::PlayUIAudio soundId = ", soundId, " failed , because bank is empty");
                        }
                    }
                    else
                    {
                        LogHelper.LogWarning("SoundManager::PlayUIAudio not found soundId = ", soundId);
                    }
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::PlayUIAudio serializer is null.");
                }
            }
        }
        /// <summary>
        /// 停止音效
        /// </summary>
        public void StopUIAudio()
        {
            if (m_soundActive)
            {
                // UI sounds stop at once instead of fading.
                Stop(ref curUISound, FMOD.Studio.STOP_MODE.IMMEDIATE);
            }

        }
        /// <summary>
        /// 暂停
        /// </summary>
        public void PauseUIAudio()
        {
            if (m_soundActive)
            {
                Pause(ref curUISound);
            }

        }
        /// <summary>
        /// 恢复
        /// </summary>
        public void ResumeUIAudio()
        {
            if (m_soundActive)
            {
                Resume(ref curUISound);
            }
        }

        private void OnUIAudioSourceLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // Rechecked after the async load, since sound may have been turned off meanwhile.
            if (m_soundActive)
            {
                TextAsset eventRefBankAsset = oAsset as TextAsset;
                if (eventRefBankAsset != null)
                {
                    SoundsInfo soundInfo = varStore.GetObject() as SoundsInfo;
                    RuntimeManager.LoadBank(eventRefBankAsset);
                    curUISound = RuntimeManager.CreateInstance(soundInfo.clip);
                    Play(ref curUISound);
                    Helper.Asset.UnLoadAsset(eventRefBankAsset);
                }
            }
        }

        /// <summary>
        /// Plays through RuntimeManager.PlayOneShotAttached so the sound follows gameObject; no
        /// handle is kept, so this class cannot pause or stop it.
        /// </summary>
        public void PlayObjectAudio(string soundId, GameObject gameObject)
        {
            if (m_soundActive)
            {
                if (serializer != null)
                {
                    SoundsInfo sInfo = serializer.GetSoundInfo(soundId);
                    if (sInfo != null)
                    {
                        if (!string.IsNullOrEmpty(sInfo.bank))
                        {
                            if (RuntimeManager.HasBankLoaded(sInfo.bank))
                            {
                                RuntimeManager.PlayOneShotAttached(sInfo.clip, gameObject);
                            }
                            else
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(sInfo);
                                // Both objects go into the VarStore in this order, and the
                                // callback reads them back in the same order.
                                varStore.AddObject(gameObject);
                                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.Sound_Path, sInfo.bank), OnObjectAudioSourceLoadComplete, varStore);
                            }
                        }
                        else
                        {
                            LogHelper.LogWarning("SoundManager::PlayBGSound soundId = ", soundId, " failed , because bank is empty");
                        }
                    }
                    else
                    {
                        LogHelper.LogWarning("SoundManager::PlayObjectAudio not found soundId = ", soundId);
                    }
                }
                else
                {
                    LogHelper.LogWarning("SoundManager::PlayObjectAudio serializer is null.");
                }
            }
        }

        private void OnObjectAudioSourceLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            if (m_soundActive)
            {
                TextAsset eventRefBankAsset = oAsset as TextAsset;
                if (eventRefBankAsset != null)
                {
                    RuntimeManager.LoadBank(eventRefBankAsset);
                    SoundsInfo soundInfo = varStore.GetObject() as SoundsInfo;
                    GameObject gameObject = varStore.GetObject() as GameObject;
                    // A GameObject destroyed during the load compares equal to null in Unity, so
                    // nothing plays; the bank is still loaded and the asset is still unloaded.
                    if (soundInfo != null && gameObject != null)
                    {
                        RuntimeManager.PlayOneShotAttached(soundInfo.clip, gameObject);
                    }
                    Helper.Asset.UnLoadAsset(eventRefBankAsset);
                }
            }
        }
        /// <summary>
        /// Each half checks its own switch and skips an identical event that is already playing.
        /// </summary>
        public void PlayBGAndAmbSound()
        {
            PlayBGSound();
            PlayAmbSound();
        }
        /// <summary>
        /// Fades out both; each half acts only if its own switch is on.
        /// </summary>
        public void StopBGAndAmbSound()
        {
            StopBGSound();
            StopAmbSound();
        }
    }
}

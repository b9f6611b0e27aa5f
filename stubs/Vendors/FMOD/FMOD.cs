// Stand-in for the FMOD Studio runtime and its Unity integration (FMOD, FMOD.Studio, FMODUnity by Firelight
// Technologies). There is no audio output: banks are registered by name, VCAs keep their volume and event
// instances keep their playback state.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE = 30,
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING = 0,
        STOPPED = 2,
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    internal class EventHandle
    {
        public string path;
        public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        public bool paused;
        public bool released;
        public Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool Alive
        {
            // A released instance lives on until it has stopped.
            get { return !(released && state == PLAYBACK_STATE.STOPPED); }
        }
    }

    public struct EventDescription
    {
        internal string path;

        public RESULT getPath(out string path)
        {
            path = this.path;
            return this.path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct EventInstance
    {
        internal EventHandle handle;

        public bool isValid()
        {
            return handle != null && handle.Alive;
        }

        public void clearHandle()
        {
            handle = null;
        }

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.state = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored and the state goes straight to STOPPED in this stub, while FMOD with
        /// ALLOWFADEOUT lets the event fade out and reports STOPPING until it ends.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.released = true;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = PLAYBACK_STATE.STOPPED;
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state = handle.state;
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            handle.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = new EventDescription();
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            description.path = handle.path;
            return RESULT.OK;
        }
    }

    public struct VCA
    {
        internal VcaHandle handle;

        public bool isValid()
        {
            return handle != null;
        }

        public RESULT setVolume(float volume)
        {
            if (handle == null) return RESULT.ERR_INVALID_HANDLE;
            handle.volume = volume;
            return RESULT.OK;
        }
    }

    internal class VcaHandle
    {
        public float volume = 1f;
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    public static class RuntimeManager
    {
        private static readonly HashSet<string> banks = new HashSet<string>();
        private static readonly Dictionary<string, VcaHandle> vcas = new Dictionary<string, VcaHandle>();

        /// <summary>
        /// Registers the bank under the asset's name, as FMOD's Unity integration does.
        /// </summary>
        public static void LoadBank(TextAsset asset)
        {
            if (asset != null) banks.Add(asset.name);
        }

        public static bool HasBankLoaded(string bankName)
        {
            return banks.Contains(bankName);
        }

        /// <summary>
        /// VCAs are found by path once a bank is loaded; each path keeps one volume.
        /// </summary>
        public static VCA GetVCA(string path)
        {
            VCA vca = new VCA();
            if (banks.Count == 0) return vca;
            VcaHandle h;
            if (!vcas.TryGetValue(path, out h))
            {
                h = new VcaHandle();
                vcas[path] = h;
            }
            vca.handle = h;
            return vca;
        }

        public static EventInstance CreateInstance(string path)
        {
            EventInstance instance = new EventInstance();
            if (banks.Count > 0 && !string.IsNullOrEmpty(path)) instance.handle = new EventHandle { path = path };
            return instance;
        }

        /// <summary>
        /// Starts an instance at the object and releases it at once, so it ends when it stops.
        /// </summary>
        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            // The gameObject argument is ignored in this stub, while FMOD's Unity integration
            // attaches the instance to the object so that its sound follows the object's position.
            EventInstance instance = CreateInstance(path);
            instance.start();
            instance.release();
        }
    }
}

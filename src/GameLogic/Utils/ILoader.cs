/*
 * Contract for a loader that loads from a URL string, unloads, destroys itself, and exposes its
 * result as an untyped object.
 */
using Civilization.Lanuch.XML;
using UnityEngine;
using UnityEngine.Networking;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Utils
{
    public interface ILoader
    {
        void Load(string url);

        void UnLoad();

        void Destroy();

        object Data { get; }
    }
}

/*
 * Tracks one asynchronous scene load and reports it to a callback; AssetSystem calls Progress each
 * frame until finished is set.
 */
using UnityEngine;

namespace Civilization.Core.Asset
{
    public class SceneLoadInfo
    {
        public int SceneIndex;
        public AsyncOperation sceneOperation;
        public bool finished;
        public SceneLoadCallback callback;


        public string SceneName = string.Empty;
        public Var.VarStore varStore;

        public void Progress()
        {
            if (null != callback)
            {
                // finished is set from isDone only after the callback returns, so the callback
                // still sees it false on the last call; with no callback it is never set.
                callback(this);
                if (sceneOperation.isDone)
                {
                    finished = true;
                }
                else
                {
                    finished = false;
                }
            }
        }
    }
}

/*
 * Gathers asset file names, each paired with a callback, loads them asynchronously, and calls one
 * completion callback once every bound file has returned. `mFiles` and `mFileCalls` are parallel
 * lists sharing indices. A finished entry is blanked to an empty string instead of removed, so
 * indices of pending loads stay valid, and IsFileLoadeAll counts a list of only empty names as
 * done. Instances are taken from and returned to a static VarHelper pool through CreateVar and
 * Destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Interface;

namespace Civilization.Core.UI
{
    public class FileBinder
    {
        public List<string> mFiles = new List<string>();
        public List<OnAssetLoaded> mFileCalls = new List<OnAssetLoaded>();
        public VarStore mVarStore = null;
        public IPanel mPanel = null;

        public OnFileLoadedAll monFileLoadedAll;

        public int GetFileCount()
        {
            return mFiles.Count;
        }

        public void SetPanelInfo(IPanel panel, VarStore varStore)
        {
            mPanel = panel;
            mVarStore = varStore;
        }

        /// <summary>
        /// Binding the same name again keeps one entry; the later callback replaces the earlier
        /// one.
        /// </summary>
        public void BindFile(string strFileName, OnAssetLoaded onLoaded)
        {
            int nIndex = mFiles.IndexOf(strFileName);

            if (nIndex < 0)
            {
                mFiles.Add(strFileName);
                mFileCalls.Add(onLoaded);
            }
            else
            {
                mFileCalls[nIndex] = onLoaded;
            }
        }

        /// <summary>
        /// With nothing bound no load starts, so the completion callback is not reached from here.
        /// </summary>
        public void LoadAllFiles(OnFileLoadedAll onLoadedall)
        {
            monFileLoadedAll = onLoadedall;

            for (int i = 0; i < mFiles.Count; ++i)
                Helper.Asset.LoadAssetAsync(mFiles[i], OnFileLoaded);
        }

        public bool IsFileLoadeAll()
        {
            for (int i = 0; i < mFiles.Count; ++i)
            {
                if (!string.IsNullOrEmpty(mFiles[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The per-file callback is skipped when its target fails SafeHelper.IsTargetValid; an
        /// exception it throws is logged, and the entry is still cleared.
        /// </summary>
        public void OnFileLoaded(Object oAsset, string strFileName, VarStore varStore)
        {
            int nIndex = mFiles.IndexOf(strFileName);

            if (nIndex >= 0)
            {
                try
                {
                    OnAssetLoaded cbFun = mFileCalls[nIndex];

                    if (cbFun != null && SafeHelper.IsTargetValid(cbFun.Target))
                    {
                        cbFun(strFileName, oAsset);
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError(e.ToString());
                }

                // Blanking instead of removing keeps the other pending entries at their indices.
                mFiles[nIndex] = string.Empty;
                mFileCalls[nIndex] = null;
            }

            // Both lists are cleared before the completion callback runs. If the completion target
            // is invalid, the blanked entries remain and nothing is called.
            if (IsFileLoadeAll())
            {
                if (SafeHelper.IsTargetValid(monFileLoadedAll.Target))
                {
                    mFiles.Clear();
                    mFileCalls.Clear();

                    monFileLoadedAll(this);
                }
            }
        }

        /// <summary>
        /// Returns the instance to the pool; `monFileLoadedAll` and `mPanel` keep their values.
        /// </summary>
        public void Destroy()
        {
            mFiles.Clear();
            mFileCalls.Clear();
            mVarStore = null;

            CollectVar(this);
        }

        #region _______________DATA_VAR_______________

        private static VarHelper mVarStores = new VarHelper(typeof(FileBinder), 1);

        public static FileBinder CreateVar()
        {
            return mVarStores.CreateVar() as FileBinder;
        }

        private static void CollectVar(FileBinder panelInfo)
        {
            mVarStores.CollectVar(panelInfo);
        }

        #endregion
    }
}

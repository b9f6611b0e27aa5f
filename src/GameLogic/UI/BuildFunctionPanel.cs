/*
 * Shows a popup of function buttons for a building, anchored to a world position. OnShow first
 * clears old buttons. It then reads a Vector3 at index 0 and a list of InnerCityBuildFuncInfo at
 * index 1. It clones the hidden template into a BuildFunction for each non-null info, starts
 * LookAtBuild with that position and the Canvas, and reveals the root on a later frame. A button
 * click is dispatched again as an OnClickItemFunc event carrying the function ID. OnDestroy tears
 * down the buttons, the LookAtBuild component and any pending frame callbacks.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine;
using Button = UnityEngine.UI.Button;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using static Civilization.GameLogic.UI.BuildFunctionPanel;
using UnityEngine.UI;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class BuildFunctionPanel : IPanel
    {
        public delegate void OnClickItem(int mFunID);
        /// <summary>
        /// Event ID; its VarStore holds a single int, the clicked function ID.
        /// </summary>
        public const int OnClickItemFunc = 1001;
        GameObject mTempItem;
        Button mClose;
        RectTransform mRoot;
        List<BuildFunction> mFunctions = new List<BuildFunction>();
        protected Vector3 mWorldPos; //世界坐标
        protected Camera mMainCamera;           //主摄像机       

        GridLayoutGroup layoutGroup;
        private LookAtBuild lookAt;
        public BuildFunctionPanel() : base("BuildFunctionPanel", true)
        {
        }
        public override void OnStart()
        {
            mMainCamera = API.Camera.MainCityCamera;
            mTempItem = GetChild("Root/Item");
            // The template stays hidden, and each clone is activated on its own.
            mTempItem.gameObject.SetActive(false);
            mClose = GetChild<Button>("BG");
            mClose.onClick.AddListener(OnClose);
            mRoot = GetChild<RectTransform>("Root");
            // Added at runtime, so OnDestroy has to destroy it explicitly.
            lookAt=mRoot.gameObject.AddComponent<LookAtBuild>();

            layoutGroup = GetChild<GridLayoutGroup>("Root");
            // Root stays hidden until ActiveRoot runs after NextFrame.
            mRoot.gameObject.SetActive(false);
        }

        void OnClose()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        public override void OnShow(VarStore varstore)
        {
            // Runs before anything else so that showing again replaces the buttons instead of
            // adding to them.
            ClearFunctions();
            base.OnShow(varstore);
            mWorldPos = varstore.GetVector3(0);
            List<InnerCityBuildFuncInfo> Infos = varstore.GetObject(1) as List<InnerCityBuildFuncInfo>;
            if (Infos != null && Infos.Count > 0)
            {
                for (int i = 0; i < Infos.Count; i++)
                {
                    InnerCityBuildFuncInfo info = Infos[i];
                    if (info != null)
                    {
                        CreatFuncItem(info,i);
                    }
                }
            }
            lookAt.Init(mWorldPos,Canvas);
            // Root is shown only after a frame delay. OnDestroy removes the callback in case it
            // has not run yet.
            API.NextFrame.Add(1,ActiveRoot);
        }

        private void ActiveRoot(VarStore varStore)
        {
            mRoot.gameObject.SetActive(true);
        }

        void ClearFunctions()
        {
            if (mFunctions != null && mFunctions.Count > 0)
            {
                while (mFunctions.Count > 0)
                {
                    // Each wrapper destroys its own clone and unhooks its click before it is
                    // removed.
                    mFunctions[0].OnDestroy();
                    mFunctions.RemoveAt(0);
                }   
                mFunctions.Clear();
            }
        }
        void CreatFuncItem(InnerCityBuildFuncInfo FuncInfo, int Index)
        {
            GameObject go = Helper.Asset.Instantiate(mTempItem) as GameObject;
            // The clone goes under the template's parent, Root, so Root's grid layout arranges it.
            // The local values are then reset to neutral.
            go.transform.SetParent(mTempItem.transform.parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            // For example, function ID 5 at index 2 gives "Func_5_2".
            go.name = "Func_" + FuncInfo.FuncID + "_" + Index;
            go.gameObject.SetActive(true);
            go.transform.localPosition = Vector3.zero;
            BuildFunction item = new BuildFunction(go, FuncInfo, Index, OnBuildFuncClick);
            item.OnStart();
            if (!mFunctions.Contains(item))
            {
                mFunctions.Add(item);
            }
        }


        void OnBuildFuncClick(int mFuncID)
        {
            // A new store for each click, holding only the function ID for listeners of
            // OnClickItemFunc.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(mFuncID);
            DispatchEvent(new BubbleEvent(OnClickItemFunc, varStore));
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            ClearFunctions();
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClose);
                mClose = null;
            }
            GameObject.Destroy(lookAt);
            API.NextFrame.Remove(ActiveRoot);
            // Also takes this panel off the late-update list before the base teardown.
            API.LateUpdateFrame.Remove(this);
            base.OnDestroy();
        }
    }
}

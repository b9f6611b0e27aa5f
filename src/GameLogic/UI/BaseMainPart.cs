/*
 * Base for the sections of the main panel. OnStart stores the canvas and parent transform and
 * looks up the world and main-city child nodes under that parent. OnShow switches between those
 * two nodes by the current scene type, and OnDestroy drops the references. Subclasses override
 * these hooks and call the base versions so the node lookup and visibility switch still run.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

using Civilization.GameLogic.Manager;

using Civilization.GameLogic;

namespace Civilization.GameLogic.UI
{
    public class BaseMainPart : EventDispatcher
    {
        protected Transform mFatherNodeTrans;
        
        protected GameObject mGoWorldNode;
        
        protected GameObject mGoMainCityNode;

        protected Canvas canvas;
        
        public BaseMainPart()
        {
        }

        /// <summary>
        /// OnStart
        /// </summary>
        public virtual void OnStart(Transform fFatherNodeTrans, Canvas _canvas)
        {
            canvas = _canvas;

            mFatherNodeTrans = fFatherNodeTrans;
            
            // With no parent, the child lookups are skipped and both node fields stay null, which
            // OnShow then logs as an error instead of toggling anything.
            if (fFatherNodeTrans == null)
            {
                LogHelper.LogWarning("BaseMainPart fathernode is NULL!");
                return;
            }

            mGoWorldNode = API.UITools.GetChild("worldnode", fFatherNodeTrans.gameObject);
            mGoMainCityNode = API.UITools.GetChild("maincitynode", fFatherNodeTrans.gameObject);
        }

        /// <summary>
        /// OnShow
        /// </summary>
        public virtual void OnShow(bool isWorldScene)
        {
            if (mGoWorldNode == null || mGoMainCityNode == null)
            {
                LogHelper.LogError("mGoWorldNode is null or mGoMainCityNode is null");

                return;
            }

            //根据当前场景类型显示
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                mGoWorldNode.SetActive(true);
                mGoMainCityNode.SetActive(false);
            }
            else
            {
                mGoWorldNode.SetActive(false);
                mGoMainCityNode.SetActive(true);
            }
        }

        /// <summary>
        /// OnHide
        /// </summary>
        public virtual void OnHide()
        {

        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        public virtual void OnDestroy()
        {
            mFatherNodeTrans = null;
            mGoWorldNode = null;
            mGoMainCityNode = null;
        }
    }
}

/*
 * Extends the base main panel with four extras: an under-attack indicator, an experience effect, a
 * button that opens the city panel, and a task-completion effect. The task-completion effect is
 * taken from a pool and attached to the current scene's camera. OnStart looks up these children
 * and takes the effect from the pool. OnShow subscribes to the task-commit success event and shows
 * the experience effect, and OnHide reverses both. OnDestroy hides the task effect and either
 * returns it to the pool or destroys it. It then clears a named timer and removes the button
 * listener before handing off to the base.
 */
using static Civilization.Core.Helpers.Helper;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 带有中间部位的主面板
    /// </summary>
    public class MidMidMainPart : BaseMainPart
    {
        //攻击特效表示
        private GameObject mObjAttackEffect;

        //任务完成时的特效
        private EffectWatcher mTaskFinishEffect;

        //返回城市界面
        private Button mBtnChange;

        //经验显示
        private ExpEffect expEffect;

        public MidMidMainPart()
        {

        }

        public override void OnStart(Transform fFatherNodeTrans, Canvas canvas)
        {
            base.OnStart(fFatherNodeTrans, canvas);
            // May be null if the child is missing, which ShowAttackEffect checks before toggling
            // it.
            mObjAttackEffect = API.UITools.GetChild("Effect/BeAttack", fFatherNodeTrans.gameObject);

            // Created and started here; OnShow, OnHide and OnDestroy forward to it afterwards.
            expEffect = new ExpEffect(API.UITools.GetChild("Effect/ExpEffect", fFatherNodeTrans.gameObject), canvas);
            expEffect.OnStart();

            mBtnChange = API.UITools.GetChild<Button>("ChangeCityButton", fFatherNodeTrans.gameObject);
            // The button is optional, so ShowChangeCity and OnDestroy both skip it when it was not
            // found.
            if (mBtnChange != null)
            {
                mBtnChange.onClick.AddListener(OnClickChangeCity);
            }

            // Called after base.OnStart and reads the scene type current at that moment.
            InitTaskFinishEffect();
        }

        private void OnClickChangeCity()
        {
            API.UIService.Open<Service.CityPanleService>(null);
        }

        private void InitTaskFinishEffect()
        {
            // The scene type picks the pool key, the parent camera and the placement. The main
            // scene uses the first key, under MainCamera at depth 28 and full scale. The main city
            // scene uses the second key, under MainCityCamera at depth 12 and half scale. In any
            // other scene the field stays null, and the commit event then does nothing.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                GameObject pGameObject = API.CityPool.PopItem("Effect_UI_TaskFinush_1");
                if (pGameObject != null)
                {
                    mTaskFinishEffect = pGameObject.GetComponent<EffectWatcher>();
                    if (mTaskFinishEffect != null)
                    {
                        // Local values are set after SetParent, so the effect's pose is relative
                        // to the camera whatever transform the pooled object had before.
                        mTaskFinishEffect.transform.SetParent(API.Camera.MainCamera.transform);
                        mTaskFinishEffect.transform.localPosition = new Vector3(0, 0, 28);
                        mTaskFinishEffect.transform.localRotation = Quaternion.identity;
                        mTaskFinishEffect.transform.localScale = Vector3.one;
                    }
                }
            }
            else if(API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                GameObject pGameObject = API.CityPool.PopItem("Effect_UI_TaskFinush_2");
                if (pGameObject != null)
                {
                    mTaskFinishEffect = pGameObject.GetComponent<EffectWatcher>();
                    if (mTaskFinishEffect != null)
                    {
                        mTaskFinishEffect.transform.SetParent(API.Camera.MainCityCamera.transform);
                        mTaskFinishEffect.transform.localPosition = new Vector3(0, 0, 12);
                        mTaskFinishEffect.transform.localRotation = Quaternion.identity;
                        mTaskFinishEffect.transform.localScale = Vector3.one * 0.5f;
                    }
                }
            }

            // Kept hidden until a successful task commit turns it on.
            if (mTaskFinishEffect != null)
                mTaskFinishEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示切换之前的城市按钮
        /// </summary>
        public void ShowChangeCity(bool bFlag)
        {
            if (mBtnChange != null)
            {
                mBtnChange.gameObject.SetActive(bFlag);
            }
        }

        public void ShowAttackEffect(bool alertFlag)
        {
            if (mObjAttackEffect != null)
            {
                mObjAttackEffect.SetActive(alertFlag);
            }
        }

        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);
            // Subscribed in OnShow and removed in OnHide, so the completion effect only reacts
            // while the panel is shown.
            API.Event.Add(Launch.Event.EventDefine.OnCommitTaskSuccess, OnCommitTaskSuccess);

            if (expEffect != null)
            {
                expEffect.OnShow();
            }
        }

        private void OnCommitTaskSuccess(Event.ObjectEvent oEvent)
        {
            if (mTaskFinishEffect != null)
            {
                // ResetEffect is called before reactivating the object, and the reward sound only
                // plays when the effect exists.
                mTaskFinishEffect.ResetEffect();
                mTaskFinishEffect.gameObject.SetActive(true);

                API.Sound.PlayUIAudio("UI_GetReward");
            }
        }

        public override void OnHide()
        {
            base.OnHide();
            if (mTaskFinishEffect != null)
                mTaskFinishEffect.gameObject.SetActive(false);
            API.Event.Remove(Launch.Event.EventDefine.OnCommitTaskSuccess, OnCommitTaskSuccess);

            if (expEffect != null)
            {
                expEffect.OnHide();
            }
        }

        public override void OnDestroy()
        {
            if (mTaskFinishEffect != null)
            {
                mTaskFinishEffect.gameObject.SetActive(false);
                // The pool key must match the one used when the effect was taken. Here it is
                // chosen from the scene type at destruction time, and for any other scene type the
                // object is destroyed instead.
                if(API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    API.CityPool.PushItem("Effect_UI_TaskFinush_1", mTaskFinishEffect.gameObject);
                }else if(API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    API.CityPool.PushItem("Effect_UI_TaskFinush_2", mTaskFinishEffect.gameObject);
                }
                else
                {
                    GameObject.Destroy(mTaskFinishEffect.gameObject);
                }
            }

            if(Timer.IsHaveTimer("OnCommitTaskSuccess"))
            {
                Timer.DestroyTimer("OnCommitTaskSuccess");
            }

            if (expEffect != null)
            {
                expEffect.OnDestroy();
            }

            if (mBtnChange != null)
            {
                mBtnChange.onClick.RemoveListener(OnClickChangeCity);
                // Cleared after the listener is removed, so later ShowChangeCity calls are
                // skipped.
                mBtnChange = null;
            }
            // The base cleanup runs last, after this class has released its own objects.
            base.OnDestroy();
        }
    }
}

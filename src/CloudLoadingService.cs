/*
 * Loads a cloud transition effect asynchronously when the service is created, places it in front
 * of the UI camera and wraps it in an EnterCityEffect whose forward and reverse completion events
 * this service handles. Callers ask for a scene change through GotoCityScene, GotoWorldScene or
 * GotoBattleScene, which build a VarStore whose first int is the target scene type and start
 * forward play with it. When forward play completes, the event data is read for the scene type and
 * sent on as a scene-switch event. Until the asset has loaded, any play request does nothing.
 */
using UnityEngine;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using System;

public class CloudLoadingService : Civilization.GameLogic.Service.BaseService
{
    /// <summary>
    /// Stays null until OnAssetLoadComplete succeeds and is set back to null in Destroy.
    /// PlayForward and PlayReverse test it, so requests made before loading or after destruction
    /// are dropped.
    /// </summary>
    private EnterCityEffect enterCity;

    /// <summary>
    /// Set to true when forward play completes and to false when reverse play completes. It marks
    /// the span between those two events.
    /// </summary>
    public bool CloudState = false;

    public CloudLoadingService()
    {

    }

    public  override bool Create()
    {
        if (base.Create())
        {
            // The load only starts when base creation succeeds, and it is asynchronous. A true
            // result from Create therefore does not mean the effect is ready yet.
            Helper.Asset.LoadAssetAsync(Civilization.GameLogic.API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.BuildModelPath, "EnterCityEffect"), new AssetCallback(OnAssetLoadComplete), null);
            return true;
        }

        return false;
    }

    public override bool Start(VarStore varStore = null)
    {
        if (base.Start(varStore))
        {
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs when the asynchronous load finishes. If the asset is null or is not a GameObject,
    /// nothing is set up and enterCity stays null.
    /// </summary>
    void OnAssetLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
    {
        if (oAsset != null)
        {
            GameObject obj = Helper.Asset.Instantiate(oAsset) as GameObject;
            if (obj != null)
            {
                // Passing false keeps the local values set below relative to the UI camera. The
                // local z of 7.5 puts the effect 7.5 units along the camera's forward axis, while
                // rotation is reset in world space.
                obj.transform.SetParent(Civilization.GameLogic.API.Camera.UICamera.transform, false);
                obj.transform.localPosition = new Vector3(0, 0, 7.5f);
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                Civilization.GameLogic.API.Tools.SetLayer(obj, "UI");
                //UI单独处理
                Canvas canvas = obj.GetComponent<Canvas>();
                if (canvas != null)
                {
                    // A Canvas in the prefab is switched to camera space on the same UI camera, so
                    // it renders through the camera the object is parented to.
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                    canvas.worldCamera = Civilization.GameLogic.API.Camera.UICamera;
                }


                enterCity = new EnterCityEffect(obj);
                enterCity.Init();
                // Both listeners are removed in Destroy through RemoveEventListeners, before the
                // effect itself is destroyed.
                enterCity.AddEventListener(EnterCityEffect.OnEffectPlayCompleteForward, OnEffectPlayCompleteForward);
                enterCity.AddEventListener(EnterCityEffect.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
               
            }
        }
    }

    /// <summary>
    /// Clears CloudState and broadcasts the reverse-complete event with no payload.
    /// </summary>
    void OnEffectPlayCompleteReverse(BubbleEventBase bEvent)
    {
        CloudState = false;
        Civilization.GameLogic.API.Event.Send(EventDefine.OnEffectPlayCompleteReverse, null);
    }

    /// <summary>
    /// CloudState becomes true for any non-null event, even one that is not a BubbleEvent.
    /// GetInt(0) is the scene type that each Goto method writes first. If both the target and the
    /// current scene are the main city scene, Scene_Switch_C2C is sent instead of Scene_Switch. For
    /// example, going from one city to another while already in the city scene takes the C2C path.
    /// </summary>
    void OnEffectPlayCompleteForward(BubbleEventBase bEvent)
    {
        if(bEvent !=null)
        {
            CloudState = true;
            BubbleEvent evt = bEvent as BubbleEvent;
            if(evt != null)
            {
                SceneManager.SceneType sceneType = (SceneManager.SceneType)evt.data.GetInt(0);
                if (sceneType == SceneManager.SceneType.MainCityScene && Civilization.GameLogic.API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    Civilization.GameLogic.API.Event.Send(EventDefine.Scene_Switch_C2C, evt.data);
                }
                else
                {
                    Civilization.GameLogic.API.Event.Send(EventDefine.Scene_Switch, evt.data);
                }
            }
        }
    }

    /// <summary>
    /// Payload layout is: [0] MainCityScene, [1] city UID, [2] main-city flag, [3] camera position,
    /// [4] a null object slot, then an optional delegate followed by actionVar's entries. actionVar
    /// is appended only when action is given, so it is dropped if it is passed without a delegate.
    /// </summary>
    public void GotoCityScene(string strCityUID, bool MainCity, Vector3 CameraPos, OnNextEnterFrameDelegate action = null, VarStore actionVar = null)
    {
        VarStore varStore = VarStore.CreateVarStore();
        varStore.AddInt((int)SceneManager.SceneType.MainCityScene);
        varStore.AddString(strCityUID);
        varStore.AddBool(MainCity);
        varStore.AddVector3(CameraPos);
        varStore.AddObject(null);

        if (action != null)
        {
            varStore.AddDelegate(action);

            if (actionVar != null)
            {
                varStore.Append(actionVar);
            }
        }

        PlayForward(varStore);
    }

    /// <summary>
    /// Payload layout is: [0] MainScene, [1] x, [2] y, then the optional delegate and appended
    /// actionVar under the same rule as GotoCityScene.
    /// </summary>
    public void GotoWorldScene(int PosX, int PosY, OnNextEnterFrameDelegate action = null, VarStore actionVar = null)
    {
        VarStore varStore = VarStore.CreateVarStore();
        varStore.AddInt((int)SceneManager.SceneType.MainScene);
        varStore.AddInt(PosX);
        varStore.AddInt(PosY);

        if (action != null)
        {
            varStore.AddDelegate(action);

            if (actionVar != null)
            {
                varStore.Append(actionVar);
            }
        }

        PlayForward(varStore);
    }

    /// <summary>
    /// 跳转到战斗场景
    /// </summary>
    public void GotoBattleScene(VarStore varStore)
    {
        // The caller builds the whole payload. Its first int must be a SceneType value, because
        // OnEffectPlayCompleteForward casts GetInt(0) to that enum.
        PlayForward(varStore);
    }

    private void PlayForward(VarStore varStore = null)
    {
        if (enterCity != null)
        {
            enterCity.PlayForward(varStore);
        }
    }

    /// <summary>
    /// Nothing in this class starts reverse play, so callers must call this themselves to end the
    /// transition and clear CloudState.
    /// </summary>
    public void PlayReverse(VarStore varStore = null)
    {
        if (enterCity != null)
        {
            enterCity.PlayReverse(varStore);
        }
    }

    public override bool Stop()
    {
        if (base.Stop())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The effect is torn down only when base destruction succeeds. Otherwise enterCity and its
    /// listeners are left in place.
    /// </summary>
    public override bool Destroy()
    {
        if(base.Destroy())
        {
             if (enterCity != null)
             {
                enterCity.RemoveEventListeners();
                enterCity.Destroy();
                enterCity = null;
             }
            
            return true;
        }
        
        return false;
    }

    public override bool Reset()
    {
        if (base.Reset())
        {
            return true;
        }

        return false;
    }

}

/*
 * Shows a full-screen hit overlay on its own screen-space canvas. Init builds the canvas once and
 * starts an asynchronous load of the prefab. OnModelLoaded stretches the instance over the canvas,
 * collects its UI mesh renderers and applies the wanted state from mShowEffect. DisplayEffect
 * records that state even before the asset has arrived, so an early request is not lost. Update
 * reapplies the transparency setting on every call, so the overlay alpha follows the battle alert
 * setting while it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch.Utils;
using UnityEngine.UI.Extends;
using API = Civilization.GameLogic.API;

public class BeAttackEffect
{
    public const string BeAttackEffectPath = "Prefabs/UI/UIPanel/BeAttack";
    private RectTransform oEffect;
    GameObject mbeAttackEffectGo;
    private Canvas mCanvas;
    EffectWatcher watcher;
    private bool mShowEffect;
    private UIMeshRenderer[] mMeshRedners;

    public void Init()
    {
        // The canvas is built only once. CanvasScaler scales the overlay against a 1280x720
        // reference, matching width or height. If no object carries the UICamera tag, the canvas
        // stays at the scene root.
        if (null == mCanvas)
        {
            mbeAttackEffectGo = new GameObject("BeAttackEffect");
            mCanvas = mbeAttackEffectGo.AddComponent<Canvas>();
            mCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            CanvasScaler canvasScaler = mbeAttackEffectGo.AddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            canvasScaler.referenceResolution = new Vector2(1280, 720);
            GameObject cameraGo = GameObject.FindGameObjectWithTag("UICamera");
            if (null != cameraGo)
            {
                mCanvas.transform.SetParent(cameraGo.transform);
            }
        }

        // Only the first Init starts a load. Later calls just hide the effect that is already
        // loaded.
        if(null == oEffect)
        {
            DelegateProxy.Instance.OnAsyncLoadAsset(BeAttackEffectPath, OnModelLoaded, null);
        }
        else
        {
            oEffect.gameObject.SetActive(false);
        }
    }

    private void OnModelLoaded(Object oAsset, string strFileName, Civilization.Core.Var.VarStore varStore)
    {
        if (null == oAsset)
        {
            return;
        }
        var gameObj = DelegateProxy.Instance.OnInstantiateAsset(oAsset, Vector3.zero, Quaternion.identity) as GameObject;
        if (null == gameObj)
        {
            return;
        }

        watcher = gameObj.GetComponent<EffectWatcher>();
        if (watcher == null)
        {
            watcher = gameObj.AddComponent<EffectWatcher>();
        }

        oEffect = gameObj.transform as RectTransform;
        oEffect.SetParent(mCanvas.transform);
        oEffect.localScale = Vector3.one;
        // The anchors span the whole canvas and the offsets push each edge outward. The overlay
        // ends up 85 units past the left and right edges and 45 past the top and bottom, 170 by 90
        // larger than the canvas.
        oEffect.anchorMin = Vector2.zero;
        oEffect.anchorMax = Vector2.one;
        oEffect.offsetMin = new Vector2(-85, -45);
        oEffect.offsetMax = new Vector2(85, 45);
        oEffect.gameObject.SetActive(false);
        mMeshRedners = oEffect.GetComponentsInChildren<UIMeshRenderer>();
        UpdateEffectTransparent();
        DisplayEffect(mShowEffect);
    }

    private void UpdateEffectTransparent()
    {
        // Before the prefab has loaded there are no renderers, so Update does nothing.
        if (mMeshRedners != null)
        {
            // BattleAlert is read as a percentage: a setting of 60 gives every renderer white at
            // alpha 0.6.
            float curTransparent = API.Setting.BattleAlert / 100f;
            for (int i = 0; i < mMeshRedners.Length; ++i)
            {
                if (mMeshRedners[i] != null)
                {
                    mMeshRedners[i].color = new Color(1, 1, 1, curTransparent);
                }
            }
        }
    }

    public void Update()
    {
        UpdateEffectTransparent();
    }

    public void DisplayEffect(bool display)
    {
        mShowEffect = display;
        if (oEffect == null)
            return;
        if (display == true)
        {
            // Showing restarts the watcher on every call, even when the overlay is already
            // visible.
            if (watcher != null)
            {
                watcher.ResetEffect();
            }
            if (oEffect.gameObject.activeSelf == false)
                oEffect.gameObject.SetActive(true);
        }
        else
        {
            oEffect.gameObject.SetActive(false);
        }
    }

    public void Destroy()
    {
        if (oEffect != null)
        {
            Object.DestroyObject(oEffect.gameObject);
        }
        if (null != mCanvas)
        {
            Object.DestroyObject(mCanvas.gameObject);
        }

        if(null != mbeAttackEffectGo)
        {
            Object.DestroyObject(mbeAttackEffectGo);
        }

        oEffect = null;
        mCanvas = null;
    }
}

/*
 * Shows a floating experience gain for server callback 222. OnShow registers OnExpMessage and
 * OnHide unregisters it, and OnStart must run first to find the child widgets and the
 * RectTransform that every message uses. Each message is read by position into an exp type, a
 * source and two ints, which one of three lookups turns into a canvas-local start point. The root
 * is placed there, filled with the amount and scaled up; when that tween ends, the particle
 * children restart and FlyEffect copies the root toward a configured target. The fly-finish event
 * then resets the root's position and scale and hides it.
 */
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Xml;
using Civilization.Logic.InnerCity;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;

public class ExpEffect
{
    /// <summary>
    /// These values arrive as raw ints in the message, and the switch in OnExpMessage handles only
    /// 0 and 1.
    /// </summary>
    public enum ExpType
    {
        PRESTIGE_PLAYER = 0,
        PRESTIGE_GUILD = 1,
    }

    /// <summary>
    /// The message carries the source as an int, and OnExpMessage switches on 0 to 3, so these
    /// members match those cases by position.
    /// </summary>
    public enum ExpSouce
    {
        PRESTIGE_UNLOCK_GRID,
        PRESTIGE_BUILD_LEVEL_UP,
        PRESTIGE_BATTLE_GRID,
        PRESTIGE_BATTLE_CITY
    }

    private GameObject mRoot;
    private GameObject mEffect;
    private CImage mExpIcon;
    private NumText mExpNum;
    private CText mTxtTitle;

    private Vector3 mStartPos;
    private Canvas mCanvas;

    private FlyEffect flyEffect = new FlyEffect();  //飘字特效

    /// <summary>
    /// The constructor only stores the root and canvas; no widgets are looked up until OnStart.
    /// </summary>
    public ExpEffect(GameObject go, Canvas _canvas)
    {
        mRoot = go;
        mCanvas = _canvas;
    }

    /// <summary>
    /// This is cached in OnStart and written by every OnExpMessage, so OnStart must run before any
    /// message is handled.
    /// </summary>
    RectTransform rectTransform;
    public void OnStart()
    {
        mEffect = API.UITools.GetChild("Effect_UI_GetRes", mRoot);
        mStartPos = mRoot.transform.position;
        mExpIcon = API.UITools.GetChild<CImage>("imgIcon", mRoot);
        mExpNum = API.UITools.GetChild<NumText>("NumText", mRoot);
        mTxtTitle = API.UITools.GetChild<CText>("Title", mRoot);
        rectTransform = mRoot.GetComponent<RectTransform>();
    }

    /// <summary>
    /// 显示获得的经验
    /// </summary>
    void OnExpMessage(VarStore args)
    {
        // Arguments start at index 2, and i advances once per read. For any of the four handled
        // sources, the type is at 2, the source at 3, two ints at 4 and 5, and the amount at 6.
        int i = 2;

        ExpType type = (ExpType)args.GetInt(i++);

        int iconIndex = 0;
        // Both handled types pick icon index 0, so GetTargetPos reads FlyTarget_0 for either one.
        switch ((int)type)
        {
            case 0:    //经验类型
                iconIndex = 0;
                break;
            case 1: //威望类型
                iconIndex = 0;
                break;
        }

        //计算初始位置
        Vector3 iniPos = Vector3.zero;
        ExpSouce souce = (ExpSouce)args.GetInt(i++); //来源类型
        switch ((int)souce)
        {
            case 0: //解锁
                int nx = args.GetInt(i++);
                int unLockId = args.GetInt(i++);
                GetUnLockPosition(unLockId, ref iniPos);
                break;
            case 1: //建筑升级
                int ny = args.GetInt(i++);
                int buildId = args.GetInt(i++);
                GetBuildPosition(buildId, ref iniPos);
                break;
            case 2: //战斗
                int gridX = args.GetInt(i++);
                int gridY = args.GetInt(i++);
                GetTilePosition(gridX, gridY, ref iniPos);
                break;
            case 3:
                int cityX = args.GetInt(i++);
                int cityY = args.GetInt(i++);
                GetTilePosition(cityX, cityY, ref iniPos);
                break;
        }
        int expAmount = args.GetInt(i++);

        // A zero or negative amount logs a warning and returns before the root is moved or
        // activated, so nothing is shown.
        if (expAmount <= 0)
        {
            LogHelper.LogWarning("Add Exp is zero !");
            return;
        }

        this.rectTransform.anchoredPosition3D = iniPos;
        mRoot.SetActive(true);

        if (mExpNum != null)
        {
            mExpNum.Num = expAmount;
            mTxtTitle.text = API.Text.GetUIString("UI_EXP");
            // The number sits 25 units right of the localized title's preferred width. A title 80
            // wide puts it at x 105, shifted 3.4 down.
            float offset = mTxtTitle.preferredWidth + 25;
            mExpNum.GetComponent<RectTransform>().anchoredPosition = new Vector2(offset, -3.4f);
        }

        // Any timer under this name is removed before the new animation begins.
        if (Helper.Timer.IsHaveTimer("WairForScecond"))
        {
            Helper.Timer.DestroyTimer("WairForScecond");
        }
        Vector3 vec = Vector3.one;
        // Starts a one-second scale tween on the root; from and to are then set so it grows from 1
        // to 1.5.
        TweenScale scale = TweenScale.Begin(mRoot, 1.0f, vec);//用于播放缩放动画

        scale.from = vec;
        scale.to = vec * 1.5f;
        // The fly listener is added here and removed in OnFlyFinishHandler, so each finished tween
        // pairs one add with one removal. The particles restart just before the root flies toward
        // the target with 0.5 as the duration argument.
        scale.SetOnFinished(delegate()
        {
            flyEffect.AddEventListener(FlyEffect.OnFlyFinish, OnFlyFinishHandler);
            ResetEfect(mEffect);
            flyEffect.CopyItem(mRoot, GetTargetPos(iconIndex), 0.5f);
        });
    }


    ///获取点的界面坐标
    bool GetTilePosition(int TileX, int TileY, ref Vector3 uiPosition)
    {
        // Works only in the main scene. The tile's local position becomes a world point, which is
        // projected through the main camera and mapped into the canvas rectangle. Once the tile is
        // found it returns true, even if the final mapping fails and uiPosition keeps its incoming
        // value.
        if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
        {
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(TileX, TileY);
            if (tile != null)
            {
                Vector3 worldPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(tile.localPostion);
                Vector3 screenPoint = API.Camera.MainCamera.WorldToScreenPoint(worldPos);
                Vector2 localPoint;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mCanvas.transform as RectTransform, screenPoint, mCanvas.worldCamera, out localPoint))
                {
                    uiPosition = localPoint;
                }
                return true;
            }
        }
        return false;
    }
    ///获取建筑物界面的坐标
    bool GetBuildPosition(int BuildID, ref Vector3 uiPosition)
    {
        // Follows the same steps as GetTilePosition, but for the main-city scene and the building
        // unit's transform through the main-city camera. A null service, helper or unit returns
        // false and leaves uiPosition untouched.
        if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
        {
            MainCitySceneService mainCityServer = API.SceneService.Get<MainCitySceneService>();
            if (mainCityServer != null)
            {
                BuildingHelper buildingHelper = mainCityServer.buildingHelper;
                if (buildingHelper != null)
                {
                    BuildUnit buildUnit = buildingHelper.GetBuildUnit(BuildID);
                    if (buildUnit != null)
                    {
                        Vector3 screenPoint = API.Camera.MainCityCamera.WorldToScreenPoint(buildUnit.transform.position);
                        Vector2 localPoint;
                        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mCanvas.transform as RectTransform, screenPoint, mCanvas.worldCamera, out localPoint))
                        {
                            uiPosition = localPoint;
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    ///获取解锁区域中npc的坐标
    bool GetUnLockPosition(int mNpcID, ref Vector3 uiPosition)
    {
        // Takes the same path as GetBuildPosition, but the world point comes from the pathing
        // object registered under UNLockAreaNpc with the given ID.
        if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
        {
            MainCitySceneService mainCityServer = API.SceneService.Get<MainCitySceneService>();
            if (mainCityServer != null)
            {
                ScenePathingHelper SceneHelper = mainCityServer.SceneHelper;
                if (SceneHelper != null)
                {
                    PathingObject unLockNpc = SceneHelper.GetPathingObject("UNLockAreaNpc", mNpcID);
                    if (unLockNpc != null)
                    {
                        Vector3 screenPoint = API.Camera.MainCityCamera.WorldToScreenPoint(unLockNpc.transform.position);
                        Vector2 localPoint;
                        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(mCanvas.transform as RectTransform, screenPoint, mCanvas.worldCamera, out localPoint))
                        {
                            uiPosition = localPoint;
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    ///获取移动的目标点
    Vector3 GetTargetPos(int index)
    {
        // Starts from the effect's world position. The config key is built from the index, so
        // index 0 reads FlyTarget_0, and that string is parsed as a Vector3 into pos.
        Vector3 pos = mEffect.transform.position;
        string target = API.StringHelper.StringBuilder("FlyTarget_", index);
        string posStr = API.Text.GetGameConfigString(target);
        API.StringHelper.TryParseVector3(posStr, out pos);

        return pos;
    }

    void OnFlyFinishHandler(BubbleEventBase bEvent)
    {
        // The listener is removed first so this handler runs once per fly. The root goes back to
        // its local origin and normal scale before it is hidden, ready for the next message.
        flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinishHandler);
        mRoot.transform.localPosition = Vector3.zero;
        mRoot.transform.localScale = Vector3.one;
        mRoot.SetActive(false);
    }

    void ResetEfect(GameObject go)
    {
        // Walks the hierarchy depth first. A child that has children of its own is descended into,
        // and only leaf children carrying NcEffectAniBehaviour are activated and reset; that
        // component on a non-leaf node is not reset.
        int count = go.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            int childCount = go.transform.GetChild(i).childCount;

            if (childCount > 0)
            {
                GameObject childGo = go.transform.GetChild(i).gameObject;
                if (childGo != null)
                {
                    ResetEfect(childGo);
                }
            }
            else
            {
                NcEffectAniBehaviour behaiver = go.transform.GetChild(i).GetComponent<NcEffectAniBehaviour>();
                if (behaiver != null)
                {
                    behaiver.gameObject.SetActive(true);
                    behaiver.ResetAnimation();
                }
            }
        }
    }

    public void OnShow()
    {
        // Until this runs, server messages with id 222 do not reach OnExpMessage.
        API.Recived.RegistCustomCallback(222, OnExpMessage);
    }

    public void OnHide()
    {
        // The root is reset and hidden and the fly listener removed before the server callback is
        // unregistered.
        OnFlyFinishHandler(null);
        API.Recived.UnRegistCustomCallback(222, OnExpMessage);
    }

    public void OnDestroy()
    {
        // Only the FlyEffect is destroyed here; the server callback is removed in OnHide.
        flyEffect.Destroy();
    }
}

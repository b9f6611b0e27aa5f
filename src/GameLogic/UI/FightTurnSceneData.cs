/*
 * Records where to go before a report-related UI is shown and starts that scene change. The
 * constructor used fixes the target: an inner city with a camera position and a UI service to open
 * on arrival, a main-scene map position, or no change at all. DoTurnScene acts only when the game
 * is not already in the target scene. It returns true when it started a switch, so the caller can
 * tell whether a scene change is under way.
 */
using UnityEngine;
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;
using Object = UnityEngine.Object;

namespace Civilization.GameLogic.UI
{
    public class FightTurnSceneData
    {
        public enum OpenType
        {
            None,
            OverView,
            ReportPanel,
            GeneralChallenge,
            FormationChallenge,
            Chat,
        }

        public enum TurnType
        {
            None,
            InnerCity,
            MainScene
        }

        public OpenType mOpenType;

        public TurnType mTurnType;

        public bool mIsMaincityUID;

        public string mCityUID;

        public Vector3 mInnerCityCameraPos;

        public Vector2 mMainScenePos;

        public ReportFrom mReportFrom;

        public string UISvrName;

        public FightTurnSceneData(OpenType openType, ReportFrom reportFrom, string cityUID, Vector3 cameraPos = default(Vector3), string uisvrname = "")
        {
            mOpenType = openType;
            mTurnType = TurnType.InnerCity;
            mReportFrom = reportFrom;
            mCityUID = cityUID;
            mInnerCityCameraPos = cameraPos;
            // Compared once at construction against the current main city uid and passed to
            // GotoCityScene later. A later change of main city does not update it.
            mIsMaincityUID = cityUID == API.Role.MainCityUID;
            UISvrName = uisvrname;
        }

        /// <summary>
        /// Leaves the inner-city fields at their defaults, because only mMainScenePos is read for
        /// TurnType.MainScene.
        /// </summary>
        public FightTurnSceneData(OpenType openType, ReportFrom reportFrom, Vector3 mainScenePos, string uisvrname = "")
        {
            mOpenType = openType;
            mTurnType = TurnType.MainScene;
            mReportFrom = reportFrom;
            mMainScenePos = mainScenePos;
            UISvrName = uisvrname;
        }

        public FightTurnSceneData(OpenType openType, ReportFrom reportFrom)
        {
            mOpenType = openType;
            mReportFrom = reportFrom;
            mTurnType = TurnType.None;
        }

        public FightTurnSceneData()
        {
            mOpenType = OpenType.None;
            mTurnType = TurnType.None;
        }

        /// <summary>
        /// Returns false when the turn type is None or when the game is already in the target
        /// scene. In that case no UI is opened here, even for InnerCity.
        /// </summary>
        public bool DoTurnScene()
        {
            Launch.Helpers.LogHelper.Log(API.StringHelper.StringBuilder("FightTurnSceneData.DoTurnScene", " TurnSceneType: ", mTurnType.ToString()));
            if (mTurnType == TurnType.InnerCity)
            {
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainCityScene)
                {
                    Launch.Helpers.LogHelper.Log(API.StringHelper.StringBuilder("注册转完场景调用回调：  API.UIService.Open(", UISvrName, ")"));
                    // Copied to a local so the callback opens the name as it was at this call, not
                    // whatever UISvrName holds once the switch finishes.
                    var svrName = UISvrName;
                    // The UI service is opened only from the completion callback, after the city
                    // scene has loaded.
                    API.CommonUI.GotoCityScene(mCityUID, mIsMaincityUID, mInnerCityCameraPos,(VarStore varStore) =>
                    {
                        Launch.Helpers.LogHelper.Log(API.StringHelper.StringBuilder("转完场景调用回调：  API.UIService.Open(", svrName, ")"));
                        API.UIService.Open(svrName);
                    });
                    return true;
                }
            }
            else if (mTurnType == TurnType.MainScene)
            {
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    // Payload order for Scene_Switch is a leading 2, then x, then y. The int casts
                    // truncate toward zero, so (12.7, -3.9) is sent as 12 and -3.
                    VarStore posInfo = VarStore.CreateVarStore();
                    posInfo.AddInt(2);
                    posInfo.AddInt((int)mMainScenePos.x);
                    posInfo.AddInt((int)mMainScenePos.y);
                    API.Event.Send(EventDefine.Scene_Switch, posInfo);
                    return true;
                }
            }
            return false;
        }
    }
}

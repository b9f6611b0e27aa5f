/*
 * Defines the data record and the recycled scroll cell that float a tile's level number over its
 * spot on the world map. The panel gives each cell a WorldSceneTileLvData holding a tile
 * coordinate and a canvas. SetData stores it, and UpdateUI looks up the tile's info, names the
 * object by its server X and Y, has LookAtBuild follow the tile's world position on that canvas,
 * and shows the level text. ClearData and Destroy hide the text instead of resetting it, so a
 * reused cell stays invisible until its next SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    public class WorldSceneTileLvData
    {
        /// <summary>
        /// The canvas that LookAtBuild uses to place the cell over its tile.
        /// </summary>
        public Canvas mCanvas;
        public uint mTileCoord;

        public WorldSceneTileLvData(uint tileCoord, Canvas canvas)
        {
            mTileCoord = tileCoord;
            mCanvas = canvas;
        }
    }

    public class WorldSceneTileLvItem : ScrollCellBase
    {
        WorldSceneTileLvData mWorldSceneTileLvData;

        LookAtBuild mLookatbuild;
        CText mTileLVTxt;

        public override void Init()
        {
            // An existing LookAtBuild is reused and a new one is added only when none is present,
            // so repeated Init calls do not stack components.
            mLookatbuild = GetComponent<LookAtBuild>();
            if (mLookatbuild == null)
            {
                mLookatbuild = gameObject.AddComponent<LookAtBuild>();
            }

            mTileLVTxt = this.GetChild<CText>("TileLv");

            //指定特殊位置,解决一开始随机出现在屏幕上
            Transform hTransform = this.GetComponent<Transform>();
            if (hTransform != null)
            {
                // Until UpdateUI places it, the cell sits far off screen at -999 on every axis.
                hTransform.position = new Vector3(-999, -999, -999);
            }
        }

        void OnRefreshSceneItemScroll(BubbleEventBase b)
        {
            UpdateUI();
        }

        public override void Destroy()
        {
            if (null != mTileLVTxt)
            {
                //把显示藏根来，就不用改缓存了
                mTileLVTxt.gameObject.SetActive(false);
            }
            base.Destroy();
        }

        public override void ClearData()
        {
            if (null != mTileLVTxt)
            {
                //把显示藏根来，就不用改缓存了
                mTileLVTxt.gameObject.SetActive(false);
            }
            base.ClearData();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // A value of any other type becomes null here; UpdateUI then logs an error and leaves
            // the cell as it was.
            mWorldSceneTileLvData = value as WorldSceneTileLvData;
            UpdateUI();
        }

        private void UpdateUI()
        {
            if (mWorldSceneTileLvData == null)
            {
                LogHelper.LogError("mWorldSceneTileLvData is NULL");
                return;
            }

            var buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(mWorldSceneTileLvData.mTileCoord);
            var tileInfo = GameLogic.Scene.World.WorldMapManager.Instance.WorldTile.GetTileInfo(mWorldSceneTileLvData.mTileCoord);
            // Without tile info the cell is left unchanged, so text hidden by ClearData stays
            // hidden.
            if (tileInfo != null)
            {
                // The object name becomes the server X and Y joined by a space, for example "12
                // 34".
                gameObject.name = API.StringHelper.StringBuilder(tileInfo.ServerX.ToString(), " ", tileInfo.ServerY.ToString());

                if (mLookatbuild != null)
                {
                    Vector3 pos = Scene.World.WorldMapManager.Instance.TileMap.GetWorldPosByData(tileInfo.ServerX, tileInfo.ServerY);
                    mLookatbuild.Init(pos, mWorldSceneTileLvData.mCanvas);
                }

                if (mTileLVTxt != null)
                {
                    mTileLVTxt.text = tileInfo.Level.ToString();
                    mTileLVTxt.gameObject.SetActive(true);
                }
            }
        }
    }
}

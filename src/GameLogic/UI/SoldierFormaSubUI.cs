/*
 * Draws a formation of soldier sprites for one sub-soldier type inside a UI sub-view. Open reads
 * the type, looks up its layout data and computes a grid of local positions that fits a fixed 5.5
 * by 4.9 area. It then starts an async load of the type's blue battle model, and OnLoadComplete
 * instantiates one soldier per grid slot under the "Parent" child. The created soldiers and their
 * SpriteRenderers are kept in lists, so ClearSoldiers can destroy them on reopen or destroy and
 * SetSoldierColor can tint them all.
 */
using System;
using System.Collections.Generic;


using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class SoldierFormaSubUI : ISubUI
    {
        private int nSubSoldierType;
        private UnityEngine.GameObject mSoldierModle;
        private UnityEngine.Transform mParent;
        /// <summary>
        /// Layout area width and height in unit space, the extra left shift per row, and the
        /// factors that turn unit positions into local UI x and y.
        /// </summary>
        const float fWidth = 5.5f;
        const float fHeight = 4.9f;
        const float fOffRow = 0.2f;
        const float fScaleX = 50;
        const float fScaleY = 30;
        private List<Vector3> mSoldierPositions;
        private List<UnityEngine.GameObject> mSodiers;
        private List<UnityEngine.SpriteRenderer> mSodiersSpriteRender;
        /// <summary>
        /// Path of the most recently requested model; OnLoadComplete ignores a load whose file name
        /// no longer matches it.
        /// </summary>
        private string battleMode = string.Empty;
        private RenderTweenAlphaHandler mInfoTweenAlphaHandler;

        public SoldierFormaSubUI(UnityEngine.GameObject go, int deep)
            : base(go, deep, true, false)
        {

        }

        public int SubSoldierType
        {
            get { return nSubSoldierType; }
        }

        
        public override void OnStart()
        {
            mSoldierModle = GetChild("Soldier");
            mParent = GetChild<UnityEngine.Transform>("Parent");

            // Reuses an existing RenderTweenAlphaHandler on this object, or adds one.
            mInfoTweenAlphaHandler = this.GetComponent<RenderTweenAlphaHandler>();
            if (mInfoTweenAlphaHandler == null)
            {
                mInfoTweenAlphaHandler = gameObject.AddComponent<RenderTweenAlphaHandler>();
            }
        }

       

        public override void Open(VarStore store)
        {
            base.Open(store);

            nSubSoldierType = store.GetInt(0);
            DSubSoldierTypeInfo dSub = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierDataByType(nSubSoldierType);
            // An unknown type returns before any clearing, so the previous soldiers stay on
            // screen.
            if (dSub == null)
            {
                return;
            }

            // The scale defaults to 10 unless the type gives a positive UISoldierScale; it reaches
            // OnLoadComplete through the VarStore passed to the loader.
            float scale = 1f * 10;
            if (dSub.UISoldierScale > 0)
            {
                scale = dSub.UISoldierScale;
            }


            if (mSodiersSpriteRender == null)
            {
                mSodiersSpriteRender = new List<UnityEngine.SpriteRenderer>();
            }

            // 这里排兵的算法未知，先使用对应关系：  5.5 = 2.45, 4.9 = 2.2
            float ActorNumsMul = dSub.ActorNumsMul > 2.45f ? 2.45f : dSub.ActorNumsMul;
            // ActorNumsMul is the cell size, capped at 2.45, and the interval is not counted here.
            // For example, at 2.45: maxRow = (int)(4.9/2.45) = 2 and maxCol = (int)((5.5 -
            // 0.2*2)/2.45) = (int)(2.08) = 2, which gives a 2 by 2 grid.
            int maxRow = (int)(fHeight / ActorNumsMul);
            int maxCol = (int)((fWidth - fOffRow * maxRow) / ActorNumsMul);
            // The grid starts half a cell toward negative x and y, moved by the type's
            // ActorUIOffset.
            float startPosX = -0.5f * ActorNumsMul + dSub.ActorUIOffset.x;
            float startPosY = -0.5f * ActorNumsMul + dSub.ActorUIOffset.y;

            if (mSoldierPositions == null)
            {
                mSoldierPositions = new List<Vector3>(maxRow * maxCol);
            }
            else
            {
                mSoldierPositions.Clear();
            }

            if (mSodiers == null)
            {
                mSodiers = new List<UnityEngine.GameObject>(maxRow * maxCol);
            }
            else
            {
                // On reopen, the soldiers created earlier are destroyed before the new grid is
                // filled.
                ClearSoldiers();
            }

            for (int nRow = 0; nRow < maxRow; nRow++)
            {
                for (int nCol = 0; nCol < maxCol; nCol++)
                {
                    Vector3 pos = Vector3.zero;
                    // Columns step toward negative x by cell size plus ActorInterval.x, and each
                    // row shifts a further 0.2, which slants the grid; the result is scaled by 50.
                    // In y, the negation makes each row sit higher by (cell size +
                    // ActorInterval.y) × 30.
                    pos.x = (startPosX - nCol * ActorNumsMul - nRow * fOffRow - nCol * dSub.ActorInterval.x) * fScaleX;
                    pos.y = -1 * (startPosY - nRow * ActorNumsMul - nRow * dSub.ActorInterval.y) * fScaleY;
                    // The sort depth is packed into z. With maxRow 2, row 0 gets UIDeep+2 and row
                    // 1 gets UIDeep+1, so front rows draw on top once CreateSoldierModle moves
                    // this value into sortingOrder.
                    pos.z = UIDeep + (maxRow - nRow);
                    mSoldierPositions.Add(pos);
                }
            }



            battleMode = API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, dSub.BattleModel, "_Blue");

            VarStore v = VarStore.CreateVarStore();
            v.AddFloat(scale);
            Helper.Asset.LoadAssetAsync(battleMode, OnLoadComplete, v);
        }

        private void OnLoadComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            if (oAsset != null && battleMode == strFileName)
            {
                UnityEngine.GameObject go = oAsset as UnityEngine.GameObject;
                MultidireData mMultidire = go.GetComponent<MultidireData>();

                float scale = 1 * 10;
                if (varStore != null && varStore.GetCount() > 0)
                {
                    scale = varStore.GetFloat(0);
                }

                // Positions are created last to first, so back rows are instantiated first; draw
                // order itself comes from sortingOrder.
                for (int nCount = mSoldierPositions.Count - 1 ; nCount >= 0; nCount-- )
                {
                    CreateSoldierModle(mSoldierPositions[nCount], go, scale);
                }
            }
        }

        public override void OnDestroy()
        {
            mSoldierModle = null;
            mParent = null;
            battleMode = string.Empty;
            ClearSoldiers();
        }

        private void ClearSoldiers()
        {
            // Destroys every created soldier and empties both lists; the renderer list only
            // references components of those soldiers.
            if (mSodiers != null)
            {
                for (int i = 0 ; i < mSodiers.Count ; i++)
                {
                    Helper.Asset.Destroy(mSodiers[i]);
                }
                mSodiers.Clear();
            }
            if (mSodiersSpriteRender != null)
            {
                mSodiersSpriteRender.Clear();
            }
        }


        private void CreateSoldierModle(Vector3 pos , UnityEngine.GameObject model , float scale)
        {
            float imgScale = 7;
            // Unpacks the depth from z, then zeroes z so the soldier sits in the parent's plane.
            int deep = (int)pos.z;
            pos.z = 0;

            UnityEngine.GameObject soldier = Helper.Asset.Instantiate(model) as UnityEngine.GameObject ;
            soldier.transform.SetParent(mParent);
            // SetLocalRotation
            soldier.transform.localRotation = UnityEngine.Quaternion.identity;
            // SetLocalPosition
            soldier.transform.localPosition = pos;
            // The final local scale is scale × 7; with the default 10, that is 70.
            soldier.transform.localScale = UnityEngine.Vector3.one * scale * imgScale;

            MultidireData mMultidire = soldier.GetComponent<MultidireData>();

            // Each soldier gets its own ActorController over its MultidireData and starts in the
            // "Stand" animation.
            ActorController ac = new ActorController(mMultidire);
            ac.Init();
            ac.Play("Stand");
            UnityEngine.SpriteRenderer render = soldier.GetComponent<UnityEngine.SpriteRenderer>();
            render.sortingOrder = deep;
            render.sortingLayerName = "Normal";
            API.Tools.SetLayer(soldier, "UI");



            soldier.SetActive(true);

            mSodiers.Add(soldier);
            if (mSodiersSpriteRender != null)
            {
                mSodiersSpriteRender.Add(render);
            }
        }

        public void SetSoldierColor(UnityEngine.Color color)
        {
            // Tints every tracked renderer and skips null entries.
            if (mSodiersSpriteRender != null)
            {
                for (int i = 0; i < mSodiersSpriteRender.Count; i++)
                {
                    if (mSodiersSpriteRender[i] != null)
                    {
                        mSodiersSpriteRender[i].color = color;
                    }
                }
            }
        }
    }
}

/*
 * Base for objects drawn with a composite model: SetModel builds an InnerFormationObject under the
 * NPC's transform for two script names, replaces the collider mesh with a quad from the model's
 * corner points, plays a down-left facing, then parents the model and runs SetLayer and
 * OnModelLoad. GetSpriteHeight, PlayAnimation and OnRemove forward to the same inner object and
 * give 0 or do nothing when there is none.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Define;
using System;
using System.IO;
using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// 所有集合类的父类
    /// </summary>
    public abstract class AssembleObject : PathingObject
    {
        protected InnerStaticObject innerArmyObject;

        public AssembleObject() : base()
        {

        }

        protected override void SetModel()
        {
            // Does nothing until the subclass Init has set bInit, which FormationObject and
            // TransferObject do just before calling it.
            if (!bInit)
            {
                return;
            }
            if (transform != null)
            {
                // Only these two script names get a model; any other leaves innerArmyObject null
                // and the collider and Play steps below are skipped.
                if (npcInfo.Script.Equals("FormationNpc") || npcInfo.Script.Equals("TranferNpc"))
                {
                    innerArmyObject = new InnerFormationObject();
                }
                //数据中已经存在模型
                if (innerArmyObject != null)
                {
                    innerArmyObject.Create(transform);
                    mModel = innerArmyObject.gameObject;
                }
                //替换以前的collider模型
                if (mCollider != null && mModel != null && innerArmyObject != null)
                {
                    TextureToMesh txMesh = mModel.AddComponent<TextureToMesh>();
                    //通过四个定点大村mesh替换碰撞体
                    if (txMesh != null)
                    {
                        txMesh.Points.Clear();
                        // Points are taken in the order 0, 1, 3, 2, and indexing them requires at
                        // least four.
                        txMesh.Points.Add(innerArmyObject.Points[0]);
                        txMesh.Points.Add(innerArmyObject.Points[1]);
                        txMesh.Points.Add(innerArmyObject.Points[3]);
                        txMesh.Points.Add(innerArmyObject.Points[2]);
                        mCollider.sharedMesh = txMesh.ToMesh();
                    }
                }
                if (innerArmyObject != null)
                {
                    innerArmyObject.Play(GameDefine.Direction.Down_Left);
                }
                //将模型放到根节点
                if (mModel != null)
                {
                    // Zero local offset and unit scale place the model exactly on the NPC's root.
                    mModel.transform.parent = transform;
                    mModel.transform.localPosition = Vector3.zero;
                    mModel.transform.localScale = Vector3.one;
                    SetLayer();
                    OnModelLoad();
                }
            }
        }

        public override float GetSpriteHeight()
        {
            if (innerArmyObject != null)
            {
                float fMaxY = 0;
                float fY = 0;
                for (int i = 0; i < innerArmyObject.Points.Count; i++)
                {
                    // Uses the largest absolute y of any point; example: points with y of 0.3 and
                    // -0.8 give 0.8, so the result is 0.8 * 100 + 50 = 130.
                    fY = Mathf.Abs(innerArmyObject.Points[i].y);
                    if (fY > fMaxY)
                    {
                        fMaxY = fY;
                    }
                }
                //返回的是以像素为基础的值， 在unity中点的大小是0.01比纹理大小小一百倍,
                //而这是要返回在纹理大小的高的两倍，所以要加上50
                return fMaxY * 100 + 50;
            }
            return 0;
        }

        public override int GetNpcID()
        {
            if (npcInfo != null)
            {
                return npcInfo.NpcID;
            }
            return 0;
        }

        public override void OnRemove()
        {
            if (innerArmyObject != null)
            {
                // The inner model is destroyed before the base removal runs.
                innerArmyObject.Destroy();
            }
            base.OnRemove();
        }

        public override void PlayAnimation(string strAnimation)
        {
            if (innerArmyObject != null)
            {
                innerArmyObject.Play(strAnimation);
            }
        }
    }
}

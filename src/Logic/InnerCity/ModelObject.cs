/*
 * Attaches a loaded sprite model to a pathing NPC, picks a single- or multi-direction animation
 * controller from components on that model, and starts its first animation. SetModel takes a model
 * that already exists, while OnLoadComplete instantiates one from an asset. Both attach the model
 * under this object, give the collider a mesh and the MainCity layer, then call OnModelLoad.
 * OnModelLoad faces the controller through JudgeAniDir, which flips mirrored multi-direction
 * models so they can reuse right-facing frames. OnRemove hands the model back to the pool named by
 * the NPC's model.
 */
using System;
namespace Civilization.Logic.InnerCity
{
    using UnityEngine;
    using Launch.Utils.Character;
    using Launch.Helpers;
    using GameLogic.Define;
    using Lanuch.Serializer;
    using GameLogic.Service;
    using GameLogic;
    using Core.Helpers;
    using Core.Pools;
    using Launch.Define;
    using Launch.Utils.Character.Data;
    using Core.Var;

    /// <summary>
    /// 路径中点数据
    /// </summary>
    [RequireComponent(typeof(MeshCollider))]
    public abstract class ModelObject : PathingObject
	{
        /// <summary>
        /// Set only when the model has no SingleDireData but does have MultidireData; JudgeAniDir
        /// treats null as "no mirroring".
        /// </summary>
        private MultidireData mMultiData;

		protected override void SetModel(GameObject model)
		{
			// Subclass Init sets bInit before calling here, so a model that arrives before Init is
			// ignored.
			if (!bInit)
			{
				return;
			}
			if (model != null && transform != null)
			{
				mModel = model;
				mSprite = mModel.GetComponent<SpriteRenderer>();
                SingleDireData singleData = mModel.GetComponent<SingleDireData>();
                // SingleDireData takes precedence; MultidireData is looked up only when it is
                // absent.
                if(singleData != null)
                {
                    mCharacter = new SingleDirNpcController(singleData);
                }
                else
                {
                    mMultiData = mModel.GetComponent<MultidireData>();
                    if(mMultiData != null)
                    {
                        mCharacter = new MultiDirNpcController(mMultiData);
                    }
                }
              
				// With neither direction component, the model is left unparented and OnModelLoad
				// is not called.
				if (mCharacter == null)
				{
					LogHelper.LogError("this mModel Can't Get DireData ,this NpcID", npcInfo.NpcID, " this model", npcInfo.Model);
					return;
				}
                mCharacter.Init();
                if (mCollider != null)
                {
                    // Builds the MeshCollider's shared mesh from the model's texture, so the
                    // collider matches the sprite's shape.
                    TextureToMesh meshhelper = mModel.GetComponent<TextureToMesh>();

                    if (meshhelper != null)
                    {
                        mCollider.sharedMesh = meshhelper.ToMesh();
                    }
                }
                // Parenting comes first and the local position is then zeroed, so the model sits
                // exactly on this object's origin.
                mModel.transform.parent = transform;
                mModel.transform.localPosition = Vector3.zero;
				mSprite.color = Color.white;

				//npc战斗大小
				float scale = 1f;
				// Scale is 0.5 when the model name is in the pool's path table and either its path
				// contains ResourceDefine.SoldierModel or the name contains "Asia"; otherwise it
				// stays 1.
				if (npcInfo != null && !string.IsNullOrEmpty(npcInfo.Model) && API.GlobalPool.StaticPoolRelationPathDic != null
                    && API.GlobalPool.StaticPoolRelationPathDic.ContainsKey(npcInfo.Model))
				{
					string modelPath = API.GlobalPool.StaticPoolRelationPathDic[npcInfo.Model];
					if (!string.IsNullOrEmpty(modelPath) && modelPath.Contains(ResourceDefine.SoldierModel) || npcInfo.Model.Contains("Asia"))
					{
						scale = 0.5f;
					}
				}
                if (npcInfo.Model.Contains("Asia"))
                {
                    mModel.transform.localScale = Vector3.one * scale;
                }
                else
                {
                    mModel.transform.localScale = Vector3.one * scale;
                }
                // The layer is set after parenting, so the recursive SetLayer also reaches the new
                // model.
                SetLayer();
                OnModelLoad();
			}
		}

        protected override void OnModelLoad()
        {
            base.OnModelLoad();
            if (npcInfo != null)
            {
                if(mCharacter != null)
                {
                    // A configured birth action plays in the configured direction; without one the
                    // NPC plays "Stand" facing down.
                    if (!string.IsNullOrEmpty(npcInfo.BronAction))
                    {
                        GameDefine.Direction direction = JudgeAniDir(npcInfo.BronDirection);

                        mCharacter.direction = direction;
                        mCharacter.Play(npcInfo.BronAction);
                    }
                    else
                    {
                        mCharacter.direction = GameDefine.Direction.Down;
                        mCharacter.Play("Stand");
                    }
                }
            }
        }

        private GameDefine.Direction JudgeAniDir(GameDefine.Direction dir)
        {
            if(mMultiData == null)
            {
                return dir;
            }
            GameDefine.Direction getdir = dir;
            // Mirrored models only have right-facing frames. Each left facing rotates the model by
            // QUATERNION_180 and returns its right counterpart, e.g. Down_Left becomes Down_Right
            // with the model turned. Right facings reset rotation to QUATERNION_0, so a reused
            // model does not keep an earlier flip. Up and Down pass through unchanged.
            if (mMultiData.Mirror)
            {
                switch (dir)
                {
                    case GameDefine.Direction.Left:
                        mMultiData.transform.rotation = GameDefine.QUATERNION_180;
                        getdir = GameDefine.Direction.Right;
                        break;
                    case GameDefine.Direction.Right:
                        mMultiData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    case GameDefine.Direction.Down_Left:
                        mMultiData.transform.rotation = GameDefine.QUATERNION_180;
                        getdir = GameDefine.Direction.Down_Right;
                        break;
                    case GameDefine.Direction.Down_Right:
                        mMultiData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    case GameDefine.Direction.Up_Left:
                        mMultiData.transform.rotation = GameDefine.QUATERNION_180;
                        getdir = GameDefine.Direction.Up_Right;
                        break;
                    case GameDefine.Direction.Up_Right:
                        mMultiData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    default:
                        break;
                }
            }
            return getdir;
        }

        /// <summary>
        /// Follows the same attachment path as SetModel, but instantiates the model from the asset,
        /// keeps scale 1 and first plays "Run" facing down. OnModelLoad then replaces that
        /// animation whenever npcInfo is set.
        /// </summary>
        void OnLoadComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            if (!bInit)
            {
                return;
            }
            if (oAsset != null && transform != null)
            {
                mModel = Helper.Asset.Instantiate(oAsset) as GameObject;
                if (mModel != null)
                {
                    mSprite = mModel.GetComponent<SpriteRenderer>();
                    SingleDireData singleData = mModel.GetComponent<SingleDireData>();
                    if (singleData != null)
                    {
                        mCharacter = new SingleDirNpcController(singleData);
                    }
                    else
                    {
                        mMultiData = mModel.GetComponent<MultidireData>();
                        if (mMultiData != null)
                        {
                            mCharacter = new MultiDirNpcController(mMultiData);
                        }
                    }
                   

                    if (mCharacter == null)
                    {
                        LogHelper.LogError("this mModel Can't Get DireData ,this NpcID", npcInfo.NpcID, " this model", npcInfo.Model);
                        return;
                    }

                    mCharacter.Init();
                    if (mCollider != null)
                    {
                        TextureToMesh meshhelper = mModel.GetComponent<TextureToMesh>();

                        if (meshhelper != null)
                        {
                            mCollider.sharedMesh = meshhelper.ToMesh();
                        }
                    }

                    mCharacter.direction = GameDefine.Direction.Down;
                    mCharacter.Play("Run");

                    mModel.transform.parent = transform;
                    mModel.transform.localPosition = Vector3.zero;
                    mModel.transform.localScale = Vector3.one;

                    SetLayer();
                    OnModelLoad();
                }
            }

        }

        /// <summary>
        /// 获得Sprite高度
        /// </summary>
        /// <returns></returns>
        public override float GetSpriteHeight()
		{
			// Returns the height in sprite-rect pixels; 0 when no sprite is assigned.
			if (mSprite != null && mSprite.sprite != null)
			{
				return mSprite.sprite.rect.height;
			}
			return 0;
		}

		/// <summary>
		/// 获得点的编号
		/// </summary>
		/// <returns></returns>
		public override int GetNpcID()
		{
			// 0 is returned when no NpcInfo has been set.
			if (npcInfo != null)
			{
				return npcInfo.NpcID;
			}
			return 0;
		}

		/// <summary>
		///播放动画
		/// </summary>
		/// <param name="strAnimation"></param>
		public override void PlayAnimation(string strAnimation)
		{
			if (mCharacter != null)
			{
				mCharacter.Play(strAnimation);
			}
		}

		/// <summary>
		/// 当移除时候
		/// </summary>
		public override void OnRemove()
		{
			if (mModel != null)
			{
				// The pool is looked up by the NPC's model name; with no matching pool the model
				// is not pushed back.
				PrefabPools pool = API.GlobalPool.PopPool(npcInfo.Model);
				if (pool != null)
				{
					pool.PushItem(mModel);
				}
			}
			base.OnRemove();
		}
	}
}

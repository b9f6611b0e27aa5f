/*
 * Moves an NPC sprite along the scene points of an area and exposes its sprite, layer and identity
 * to callers. Init places the object on a start point, and Update then runs TryMoving each frame.
 * TryMoving lerps toward mTarget, waits out the point's StayTime on arrival, and lets UpdateState
 * pick the next target. OnForward follows NextPointID or a random candidate, ends on behavior 4,
 * and on behavior 2 reverses the recorded trail into BackList so OnBack can retrace it.
 * RecordPoint, BackList, LastPosition and RestrartTime are shared state that is reset together on
 * each target switch.
 */
using System;
namespace Civilization.Logic.InnerCity
{
	using System.Collections.Generic;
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
	[RequireComponent(typeof(MeshRenderer))]
	public abstract class PathingObject : MonoBehaviour
	{
		/// <summary>
		/// Sprite-sized bounds, computed by GetRect when Init places the object.
		/// </summary>
		private Rect mRect;

		public NpcInfo npcInfo { get; protected set; }

		public int mAreaID { get; private set; }

		public ScenePointData mTarget { get; private set; }

		public PathingState pathingState { get; private set; }

		public bool bInit { get; protected set; }

		/// <summary>
		/// True while OnBack, rather than OnForward, chooses targets.
		/// </summary>
		private bool IsBack;//判断

		private PointState pointState;

		public float MoveSpeed { get; private set; }

		/// <summary>
		/// IDs of the points left behind, in visit order; reversed into BackList on a behavior-2
		/// point.
		/// </summary>
		public List<int> RecordPoint { get; private set; }   

		/// <summary>
		/// Start of the current leg; used as the Lerp origin and as the base for Distance.
		/// </summary>
		public Vector3 LastPosition { get; private set; }

		public List<int> BackList { get; private set; }

		/// <summary>
		/// 获得到目标点距离
		/// </summary>
		private float Distance
		{
			// Length of the current leg. It is never 0, so TryMoving's division stays finite; it
			// is 0.1 when there is no target.
			get
			{
				if (mTarget != null)
				{
					float distance = Vector3.Distance(LastPosition, mTarget.Position);
					if (distance == 0)
					{
						distance = 0.1f;
					}
					return distance;
				}
				return 0.1f;
			}
		}

		public MeshCollider mCollider;

		protected SpriteRenderer mSprite;

		/// <summary>
		/// Time.time when the current leg began; TryMoving measures progress from it.
		/// </summary>
		private float RestrartTime;

		protected AreaPointList AreaInfo;

		protected GameObject mModel;

		protected SceneNpcController mCharacter;

		/// <summary>
		/// 是否可见
		/// </summary>
		public bool Invisible { get; private set; }

		/// <summary>
		/// 播放完动作调用
		/// </summary>
		protected virtual void OnModelLoad()
		{

		}

		protected virtual void SetModel(GameObject model)
		{

		}

		protected virtual void SetModel()
		{

		}

		/// <summary>
		/// 获得编号
		/// </summary>
		/// <returns></returns>
		public abstract int GetNpcID();

		/// <summary>
		/// 获得Npc 类型
		/// </summary>
		/// <returns></returns>
		public abstract CharacterType GetCharacterType();

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="strAnimation"></param>
        public abstract void PlayAnimation(string strAnimation);

		/// <summary>
		/// 获得Sprite 深度
		/// </summary>
		/// <returns></returns>
		public virtual int GetSpriteDepth()
		{
			if (mSprite != null)
			{
				return mSprite.sortingOrder;
			}
			return 0;
		}

		/// <summary>
		/// 获得Sprite高度
		/// </summary>
		/// <returns></returns>
		public virtual float GetSpriteHeight()
		{
			return 0;
		}

		/// <summary>
		/// 设置图层名称
		/// </summary>
		/// <param name="strLayerName"></param>
		protected virtual void SetSpriteSortLayer(string strLayerName)
		{
			if (mSprite != null)
			{
				mSprite.sortingLayerName = strLayerName;
			}
		}


		public virtual string GetSortingLayerName()
		{
			if (mSprite != null)
			{
				return mSprite.sortingLayerName;

			}
			else
			{
				return string.Empty;
			}
		}

		protected virtual void SetLayer()
		{
			SetLayer(gameObject);
		}

		protected virtual void OnBecameVisible()
		{
			Invisible = true;
		}

		protected virtual void OnBecameInvisible()
		{
			Invisible = false;
		}

		protected virtual void SetLayer(GameObject go)
		{
			// Applies the "MainCity" layer to go and, recursively, to every descendant.
			go.layer = LayerMask.NameToLayer("MainCity");
			GameObject child = null;
			for (int i = 0; i < go.transform.childCount; i++)
			{
				child = go.transform.GetChild(i).gameObject;
				if (child != null)
				{
					SetLayer(child);
				}
			}
		}

		protected virtual void Awake()
		{
			bInit = false;
			RecordPoint = new List<int>();
			BackList = new List<int>();
			pathingState = PathingState.NONE;
			// With TryMoving's formula this moves the NPC at 0.5 units per second.
			MoveSpeed = 0.5f;
			RestrartTime = Time.time;
			mCollider = transform.GetComponent<MeshCollider>();
		}

		public virtual void OnRemove()
		{

		}

		public virtual void OnClick()
		{

		}

		public virtual void ForceUpdate()
		{

		}

		protected virtual void OnDrawGizmos()
		{
		}

		protected virtual void OnDestroy()
		{
			bInit = false;
		}

		protected virtual void Update()
		{
			if (!bInit)
			{
				return;
			}
			if (mModel == null)
			{
				return;
			}
			// Ready passes this check, so movement starts from Init's start point.
			if (pathingState == PathingState.NONE || pathingState == PathingState.END)
			{
				return;
			}
			if (mTarget == null)
			{
				return;
			}
			if (mCharacter == null)
			{
				return;
			}

			TryMoving();
		}

		private float staytime;

		private void TryMoving()
		{
			// While staying, the NPC waits until StayTime seconds have passed since arrival and
			// then advances.
			if (pointState == PointState.OnStay)
			{
				if (Time.time - staytime >= mTarget.StayTime)
				{
					pointState = PointState.OnExit;
					UpdateState();
				}
				else
				{
					pointState = PointState.OnStay;
				}
				mCharacter.Play("Run");
				
				return;
			}

			// On arrival the stay timer starts. A positive StayTime delays the switch; otherwise
			// the next target is chosen in the same frame. Because Init targets the start point
			// itself, the first frame after Init lands here.
			if (AchieveTarget())
			{
				pointState = PointState.OnEnter;
				staytime = Time.time;
				if (mTarget.StayTime > 0)
				{
					pointState = PointState.OnStay;
				}
				else
				{
					pointState = PointState.OnExit;
					UpdateState();
				}

			}
			else
			{
				mCharacter.Play(LastPosition, mTarget.Position);
				// Progress is elapsed time divided by leg length, times speed. For example, a
				// 2-unit leg at 0.5 reaches 1 after 4 seconds, and Lerp clamps beyond that, so the
				// NPC stops on the point.
				float percent = (Time.time - RestrartTime) / Distance * MoveSpeed;
				transform.position = Vector3.Lerp(LastPosition, mTarget.Position, percent);
			}
		}

		/// <summary>
		/// 判断是否到达目标
		/// </summary>
		/// <returns></returns>
		private bool AchieveTarget()
		{
			if (mTarget != null)
			{
				// Arrival means being within 0.1 units of the target.
				return Vector3.Distance(transform.position, mTarget.Position) < 0.1f;
			}
			return false;
		}



		private void UpdateState()
		{
			if (mTarget != null)
			{
				if (IsBack)
				{
					OnBack();
				}
				else
				{
					OnForward();
				}
			}
		}

		private void OnForward()
		{
			// Behavior 1 prefers a fixed next point (NextPointID not -1) over a random pick from
			// RandomList. An ID missing from AreaInfo stops pathing with state NONE. Any type
			// other than 1, 2 or 4, or behavior 1 with neither option, keeps the target, so the
			// arrival check repeats on the next frame.
			if (mTarget.BehaviorType == 1)
			{
				if (mTarget.NextPointID != -1)
				{
					ScenePointData nextpoint = AreaInfo.GetPointData(mTarget.NextPointID);
					if (nextpoint != null)
					{
						pathingState = PathingState.Moving;
						RecordPoint.Add(mTarget.PointID);
						LastPosition = transform.position;
						mTarget = nextpoint;
						RestrartTime = Time.time;

					}
					else
					{
						pathingState = PathingState.NONE;
						mTarget = null;
					}
					return;
				}

				if (mTarget.RandomList != null && mTarget.RandomList.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, mTarget.RandomList.Count);
					int randompoint = mTarget.RandomList[index];
					ScenePointData randomscenepoint = AreaInfo.GetPointData(randompoint);
					if (randomscenepoint != null)
					{
						pathingState = PathingState.Moving;
						RecordPoint.Add(mTarget.PointID);
						LastPosition = transform.position;
						mTarget = randomscenepoint;
						RestrartTime = Time.time;

					}
					else
					{
						pathingState = PathingState.NONE;
						mTarget = null;
					}
					return;
				}
			}
			else if (mTarget.BehaviorType == 4)
			{
				//结束
				pathingState = PathingState.END;
				mTarget = null;
			}
			else if (mTarget.BehaviorType == 2)
			{
				//回退
				IsBack = true;
				// Example: after leaving points 1 and 2 and reaching a behavior-2 point,
				// RecordPoint [1, 2] becomes BackList [2, 1]. The target is unchanged, so the next
				// arrival check calls OnBack.
				BackList.Clear();
				for (int i = RecordPoint.Count - 1; i >= 0; i--)
				{
					BackList.Add(RecordPoint[i]);
				}
				RecordPoint.Clear();
			}
		}

		private void OnBack()
		{
			// Takes targets from the front of BackList and removes each one after use, even when
			// its point is missing. Once the list is empty, retracing ends with state END.
			if (BackList != null && BackList.Count > 0)
			{
				int backpoint = BackList[0];
				ScenePointData backscenepoint = AreaInfo.GetPointData(backpoint);
				if (backscenepoint != null)
				{
					pathingState = PathingState.Moving;
					RecordPoint.Add(mTarget.PointID);
					LastPosition = transform.position;
					mTarget = backscenepoint;
					RestrartTime = Time.time;

				}
				else
				{
					pathingState = PathingState.NONE;
					mTarget = null;
				}
				BackList.RemoveAt(0);
			}
			else
			{
				//结束
				IsBack = false;
				pathingState = PathingState.END;
				mTarget = null;
			}
		}

		public virtual bool Init(VarStore varstore = null)
		{
			// Slot 0 is the start ScenePointData and slot 1 the AreaPointList. A non-empty store
			// returns true even when slot 0 is not a point, in which case nothing is reset.
			if (varstore != null && varstore.GetCount() > 0)
			{
				ScenePointData sceneData = varstore.GetObject(0) as ScenePointData;
				AreaInfo = varstore.GetObject(1) as AreaPointList;
				if (sceneData != null)
				{
					int areaID = AreaInfo.AreaID;
					transform.position = sceneData.Position;
					LastPosition = transform.position;
					mAreaID = areaID;
					mTarget = sceneData;
					RecordPoint.Clear();
					BackList.Clear();
					pathingState = PathingState.Ready;
					RestrartTime = Time.time;
					mRect = GetRect(transform.position);
				}
				return true;
			}
			return false;
		}

		private Rect GetRect(Vector3 position)
		{
			if (mSprite != null)
			{
				// Assumes 100 pixels per unit and centers the rect on position. For example, a
				// 128x64 texture at (1,1) gives x 0.36, y 0.68 and size 1.28x0.64. Without a
				// sprite, the fallback 0.64 square has its corner at position.
				return new Rect(position.x - mSprite.sprite.textureRect.width / 200, position.y - (mSprite.sprite.textureRect.height / 200), mSprite.sprite.textureRect.width / 100, mSprite.sprite.textureRect.height / 100);
			}
			return new Rect(position, new Vector2(0.64f, 0.64f));
		}

		/// <summary>
		/// 获得建筑类型
		/// </summary>
		/// <returns></returns>
		public virtual BuildUintType GetBuildUintType()
		{
			return BuildUintType.Character;
		}

		/// <summary>
		/// 播放音效
		/// </summary>
		/// <param name="strClip"></param>
		public virtual void PlayAudio(string strClip)
		{
			// Plays the clip on this GameObject through the sound service.
			API.Sound.PlayObjectAudio(strClip, gameObject);
		}
	}

}

/*
 * Drives one army sprite on the world map: it takes a pooled prefab, plays direction-aware
 * animations on it, and returns it to the pool on Destroy. Constructors pick the pool by soldier
 * type or by march type and level, then set parent, scale, name and sprite sorting. They also link
 * the object's MultidireData back to this controller. Position-based Play overloads turn two
 * points into an angle and a direction and skip updates whose angle changed by 6 degrees or less.
 * They all end in a private Play that swaps the clip and, for mirrored data, flips left-facing
 * directions. In a siege the army is pinned to an ArmyPoint from MarchAttackManager, and animation
 * key events spawn projectile effects that are tracked in shootObjects until Destroy.
 */
namespace Civilization.GameLogic.Scene.World
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Civilization.Core.Pools;
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.Lanuch.Utils;
    using Civilization.Lanuch.Serializer;
    using Civilization.GameLogic.Define;
    using Civilization.Launch.Define;
    using Civilization.Launch.Tools;
    using Civilization.Launch.Event;
    using Civilization.Launch.Utils.Character;
    using Civilization.Launch.Helpers;
    using Launch.Utils.Character.Data;
    using GameLogic.Xml.Serializer;
    using GameLogic.Service;

    public class MapArmyController : Civilization.Launch.Utils.Character.CharacterController
    {
        /// <summary>
        /// Animation names passed to MultidireData.GetAnimation; ARMY_ATTACK and ARMY_STAND force
        /// 8-direction resolution in the named position-based Play.
        /// </summary>
        public const string ARMY_RUN = "Run";
        public const string ARMY_ATTACK = "Attack";
        public const string ARMY_DEATH = "Death";
        public const string ARMY_STAND = "Stand";
        public const string ARMY_WALK = "Walk";

        public const string MARCHSTYLE_DRILL = "Drill";
        public const string MARCHSTYLE_COLLECT = "Collect";
        public const string MARCHSTYLE_SEARCH = "Search";

        protected MultidireData multidireCharacter;
        public GameObject gameObject;

        /// <summary>
        /// Formation point assigned by GetStandPos; Attack snaps the army here and projectile
        /// effects start from it.
        /// </summary>
        public ArmyPoint standPos;
        /// <summary>
        /// Target point the army faces while attacking and where projectile effects are aimed.
        /// </summary>
        public Vector3 attackPos;
        public AttackType attackType;
        public MarchAttackManager attackManager;
        private PrefabPools prefabPool;
        
        /// <summary>
        /// Last direction played; Play by name alone reuses it, and the private Play compares
        /// against it to skip repeats.
        /// </summary>
        public Launch.Define.GameDefine.Direction direction = Launch.Define.GameDefine.Direction.Left;

        public Vector3 formationPos = Vector3.zero;
        /// <summary>
        /// Offset added to every position passed to Move.
        /// </summary>
        public Vector3 martixFormationPos = Vector3.zero;

        /// <summary>
        /// Angle of the last position-based Play. Starting at float.MinValue makes the first
        /// comparison far exceed the 6-degree threshold, so the first call always plays.
        /// </summary>
        private float mPrevAngle = float.MinValue;

        /// <summary>
        /// Set by StopAttack; nothing in this class resets it, so Attack stays idle afterwards.
        /// </summary>
        private bool stopAttack;

        public enum AttackType
        {
            Melee,
            Remote,
        }
        /// <summary>
        /// Wraps existing character data. If that data is not a MultidireData, multidireCharacter
        /// stays null and the private Play only logs a warning.
        /// </summary>
        public MapArmyController(CharacterData data, PrefabPools pool) : base(data)
        {
            this.multidireCharacter = data as MultidireData;
            this.gameObject = data.gameObject;

            this.prefabPool = pool;
            shootObjects = new List<GameObject>();
            SetSortingLayer();
        }
        /// <summary>
        /// Builds an outer-city soldier from the global pool. Scale is the given scale times
        /// OuterCitySoldierScale from game config, or 0.5 when that is empty; for example, scale
        /// (2,2,2) with the default gives (1,1,1). The self argument is replaced with true before
        /// the pool lookup.
        /// </summary>
        public MapArmyController(bool self, Launch.Define.GameDefine.SoldierType type, bool euroStyle, Transform parent, Vector3 scale)
        {
            float mapArmyScale = 0.5f;

            string scalestr = API.Text.GetGameConfigString("OuterCitySoldierScale");
            if (!string.IsNullOrEmpty(scalestr))
            {
                mapArmyScale = API.Tools.FloatParse(scalestr);
            }

            self = true;
            this.prefabPool = API.GlobalPool.PopSoldierPool(self, type, euroStyle);
            // With no pool nothing is created; gameObject stays null, so SetActive and Move do
            // nothing.
            if (prefabPool != null)
            {
                this.gameObject = prefabPool.PopItem();
                this.gameObject.name = API.StringHelper.StringBuilder("MapArmy_", type.ToString());
                this.gameObject.transform.SetParent(parent, false);
                this.gameObject.transform.localScale = Vector3.one;
                this.gameObject.transform.localPosition = Vector3.zero;
                if (euroStyle)
                {
                    this.gameObject.transform.localScale = scale * mapArmyScale;
                }
                else
                {
                    this.gameObject.transform.localScale = scale * mapArmyScale;
                }
                this.SetActive(true);
                MultidireData multidireData = gameObject.GetComponent<MultidireData>();
                this.characterData = multidireData;
                this.multidireCharacter = multidireData;
                // Back-link so the character data can reach this controller.
                characterData.controller = this;
                
                SetSortingLayer();
            }


        }

        /// <summary>
        /// Builds a march-style army under the given parent. An OrderInLayer from the style config
        /// for this march type overrides the sortingOrder argument.
        /// </summary>
        public MapArmyController(bool self, int marchType, int marchLv, Transform parent, string sortingLayerName = "Lower", int sortingOrder = 100)
        {
            StyleConfSerializer serializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if (serializer != null)
            {
                StyleConfInfo info = serializer.GetDataByID(marchType);
                if (info != null)
                {
                    sortingOrder = info.OrderInLayer;
                }
            }

            this.prefabPool = API.GlobalPool.PopSoldierPool(self, marchType, marchLv);
            if (prefabPool != null)
            {
                this.gameObject = prefabPool.PopItem();
                this.gameObject.transform.SetParent(parent, false);
                gameObject.transform.localPosition = Vector3.zero;
                GameObject go = gameObject;
                string name = API.StringHelper.StringBuilder("MarchStyle_", marchType.ToString(), "_", marchLv.ToString());
                this.gameObject.name = name;
                go.name = name;
                this.SetActive(true);
                MultidireData multidireData = gameObject.GetComponent<MultidireData>();
                this.characterData = multidireData;
                this.multidireCharacter = multidireData;
                characterData.controller = this;
                
                SetSortingLayer(sortingLayerName, sortingOrder);
            }
        }
        
        /// <summary>
        /// Same as the parented overload, but attaches to the March custom layer of the world
        /// scene's tile map. Without that layer it logs an error and creates nothing.
        /// </summary>
        public MapArmyController(bool self, int marchType, int marchLv, string sortingLayerName = "Lower", int sortingOrder = 100)
        {
            Transform armyRoot = null;
            var worldSceneService = API.SceneService.Get<WorldSceneService>();
            var tileMap = worldSceneService.mWorldMarch.mTileMap;
            if (tileMap != null)
            {
                var layer = tileMap.GetCustomLayer("March");
                if (layer != null)
                {
                    armyRoot = layer.transform;
                }
            }

            if (armyRoot == null)
            {
                LogHelper.LogError("Cant find March Go!");
                return;
            }
            
            StyleConfSerializer serializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if (serializer != null)
            {
                StyleConfInfo info = serializer.GetDataByID(marchType);
                if (info != null)
                {
                    sortingOrder = info.OrderInLayer;
                }
            }

            this.prefabPool = API.GlobalPool.PopSoldierPool(self, marchType, marchLv);
            if (prefabPool != null)
            {
                this.gameObject = prefabPool.PopItem();
                this.gameObject.transform.SetParent(armyRoot, false);
                gameObject.transform.localPosition = Vector3.zero;
                this.gameObject.name = API.StringHelper.StringBuilder("MarchStyle_", marchType.ToString(), "_", marchLv.ToString());
                this.SetActive(true);
                MultidireData multidireData = gameObject.GetComponent<MultidireData>();
                this.characterData = multidireData;
                this.multidireCharacter = multidireData;
                characterData.controller = this;
                
                SetSortingLayer(sortingLayerName, sortingOrder);
            }
        }

        /// <summary>
        /// Applies layer and order to the root SpriteRenderer, if there is one. The data-based and
        /// soldier-type constructors use the defaults Lower and 1.
        /// </summary>
        void SetSortingLayer(string sortingLayerName = "Lower", int sortingOrder = 1)
        {
            var sp = gameObject.GetComponent<SpriteRenderer>();
            if (sp != null)
            {
                sp.sortingLayerName = sortingLayerName;
                sp.sortingOrder = sortingOrder;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public void Show()
        {
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        /// <summary>
        /// Calls Pop on the ArmyPoint that GetStandPos pushed this army onto, if one was assigned.
        /// </summary>
        public void Pop()
        {
            if(this.standPos != null)
            {
                standPos.Pop();
            }
        }

        /// <summary>
        /// Returns the object to its pool, then destroys every projectile effect still listed.
        /// StopAttack runs before gameObject is cleared, so it still hides the pooled object.
        /// </summary>
        public override void Destroy()
        {
            if (prefabPool != null)
            {
                prefabPool.PushItem(gameObject);
            }
            this.characterData = null;
            this.multidireCharacter = null;
            if (shootObjects != null)
            {
                for (int i = 0; i < shootObjects.Count; ++i)
                {
                    if (shootObjects[i] != null)
                    {
                        UnityEngine.Object.Destroy(shootObjects[i]);
                    }
                }
            }
            StopAttack();
            this.gameObject = null;
            base.Destroy();
        }

        #region 攻城
        //你分配到一个攻击锋矢的点  你的部队 也就被固定在这个列阵点上
        public void GetStandPos(uint tileId, bool city, Vector3 currentPos, Vector3 endPos)
        {
            // Asks the attack manager for the nearest formation point, passing whether the army is
            // remote and whether the target is a city. It records the point and target, then
            // pushes this army onto the point. With no manager nothing is assigned, and Attack
            // stays idle.
            if (attackManager != null)
            {
                bool isRemote = attackType == AttackType.Remote;
                ArmyPoint point = attackManager.GetNearestPoint(tileId, currentPos, endPos, isRemote, city);
                this.standPos = point;
                attackPos = endPos;
                point.Push(this);
            }
        }

        public void Attack()
        {
            if (gameObject != null && !stopAttack && standPos != null)
            {
                // If the army is more than 25 units from its formation point it jumps straight
                // there. In either case it is shown and plays the attack animation facing
                // attackPos.
                float dis = Vector3.Distance(gameObject.transform.localPosition, standPos.Position);
                if (dis > 25f)
                {
                    //跑到列阵点位置
                    gameObject.transform.localPosition = standPos.Position;
                    this.SetActive(true);
                    Play(MapArmyController.ARMY_ATTACK, gameObject.transform.localPosition, attackPos);

                }
                else
                {
                    this.SetActive(true);
                    Play(MapArmyController.ARMY_ATTACK, gameObject.transform.localPosition, attackPos);
                }
                
            }
        }

        public void StopAttack()
        {
            // Clearing the name means the next Play with any name is not treated as a repeat of
            // the current animation.
            AnimationName = string.Empty;
            Stop();
            stopAttack = true;
            SetActive(false); 
        }
        #endregion

        /// <summary>
        /// Changes activation only when it differs, and does nothing without an object.
        /// </summary>
        public void SetActive(bool visible)
        {
            if (gameObject != null && gameObject.activeSelf != visible)
            {
                gameObject.SetActive(visible);
            }
        }

        public void Move(Vector3 position)
        {
            if (gameObject != null)
            {
                // Sets the world position, whereas Attack works in local position; the formation
                // offset is added here.
                gameObject.transform.position = position + martixFormationPos;
            }
        }

        /// <summary>
        /// Starts the run animation in the current direction, but only when the character data has
        /// autoplay set.
        /// </summary>
        public override void AutoPlay()
        {
            if (multidireCharacter != null)
            {
                if (multidireCharacter.autoPlay)
                {
                    Play(ARMY_RUN);
                }
            }
        }

        /// <summary>
        /// Plays the named animation facing from cPos to tPos. With bRoughAngle, an angle change of
        /// 6 degrees or less under the same animation is skipped. For example, previous 30 and new
        /// 34, both Run, returns early.
        /// </summary>
        public void Play(string animationName, Vector3 cPos, Vector3 tPos, bool bRoughAngle = true)
        {
            float angle = MathTools.GetAngle(cPos, tPos);
            if (bRoughAngle && Mathf.Abs(mPrevAngle - angle) <= 6f && animationName == AnimationName)
            {
                return;
            }
            mPrevAngle = angle;

            int direction = characterData.supportDirection;
            // Attack and Stand always use 8-direction resolution; other animations use the
            // character's supported direction count.
            if (animationName == ARMY_ATTACK || animationName == ARMY_STAND)
            {
                direction = 8;
            }

            this.Play(animationName, GetAnimationByPos(cPos, tPos,direction));
        }

        /// <summary>
        /// Replays under the stored direction; the private overload returns false when both name
        /// and direction are unchanged.
        /// </summary>
        public override bool Play(string animationName)
        {
            return this.Play(animationName, direction);
        }

        /// <summary>
        /// Keeps the current animation and only turns it. Unlike the named overload, the angle
        /// check ignores the animation name.
        /// </summary>
        public bool Play(Vector3 cPos, Vector3 tPos, bool bRoughAngle = true)
        {
            float angle = MathTools.GetAngle(cPos, tPos);
            if (bRoughAngle && Mathf.Abs(mPrevAngle - angle) <= 6f)
            {
                return false;
            }

            mPrevAngle = angle;
            return this.Play(AnimationName, GetAnimationByPos(cPos, tPos,characterData.supportDirection));
        }

        /// <summary>
        /// Same as the overload above, with the 6-degree check always applied.
        /// </summary>
        public override bool Play(Vector3 cPos, Vector3 tPos)
        {
            float angle = MathTools.GetAngle(cPos, tPos);
            if (Mathf.Abs(mPrevAngle - angle) <= 6f)
            {
                return false;
            }

            mPrevAngle = angle;
            return this.Play(AnimationName, GetAnimationByPos(cPos, tPos,characterData.supportDirection));
        }

        /// <summary>
        /// Turns the current animation to a fixed direction.
        /// </summary>
        public void Play(Launch.Define.GameDefine.Direction dire)
        {
            this.Play(AnimationName, dire);
        }

        /// <summary>
        /// Only a changed name or direction reloads the clip. The direction is mapped through
        /// JudgeAniDir, the clip and sound are fetched for that name, and playback starts if
        /// UpdateAnimation succeeds. The new name and direction are stored before that check, so an
        /// identical call after a failure is skipped.
        /// </summary>
        private bool Play(string animationName, Launch.Define.GameDefine.Direction dire)
        {
            if (multidireCharacter != null)
            {
                if (animationName != AnimationName || direction != dire)
                {
                    AnimationName = animationName;
                    direction = dire;
                    Launch.Define.GameDefine.Direction animationDirection = JudgeAniDir(direction);
                    if (UpdateAnimation(multidireCharacter.GetAnimation(animationName, animationDirection),
                            multidireCharacter.GetSound(animationName)))
                    {
                        return Play();
                    }

                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, 
                        " direction = ", animationDirection, " animationName = ", AnimationName);
                }
            }
            else
            {
                LogHelper.LogWarning("UpdateAnimation failed. multidireCharacter is null");
            }

            return false;
        }

        /// <summary>
        /// When the data is marked Mirror, each left-facing direction uses the matching
        /// right-facing clip with a 180-degree rotation, and right-facing ones reset the rotation.
        /// Other directions pass through unchanged; for example, Down_Left becomes Down_Right with
        /// QUATERNION_180.
        /// </summary>
        private Launch.Define.GameDefine.Direction JudgeAniDir(Launch.Define.GameDefine.Direction dir)
        {
            Launch.Define.GameDefine.Direction calAniDir = dir;
            if (characterData != null && characterData.Mirror)
            {
                switch (direction)
                {
                    case Launch.Define.GameDefine.Direction.Left:
                        characterData.transform.rotation = Launch.Define.GameDefine.QUATERNION_180;
                        calAniDir = Launch.Define.GameDefine.Direction.Right;
                        break;
                    case Launch.Define.GameDefine.Direction.Right:
                        characterData.transform.rotation = Launch.Define.GameDefine.QUATERNION_0;
                        break;

                    case Launch.Define.GameDefine.Direction.Down_Left:
                        characterData.transform.rotation = Launch.Define.GameDefine.QUATERNION_180;
                        calAniDir = Launch.Define.GameDefine.Direction.Down_Right;
                        break;
                    case Launch.Define.GameDefine.Direction.Down_Right:
                        characterData.transform.rotation = Launch.Define.GameDefine.QUATERNION_0;
                        break;

                    case Launch.Define.GameDefine.Direction.Up_Left:
                        characterData.transform.rotation = Launch.Define.GameDefine.QUATERNION_180;
                        calAniDir = Launch.Define.GameDefine.Direction.Up_Right;
                        break;
                    case Launch.Define.GameDefine.Direction.Up_Right:
                        characterData.transform.rotation = Launch.Define.GameDefine.QUATERNION_0;
                        break;
                }
            }

            return calAniDir;
        }

        /// <summary>
        /// Positions arrive as Vector3 and are converted to Vector2, so z is dropped. For 16
        /// directions, run clips use the run mapping; the 16-, 8- and 5-direction cases otherwise
        /// use the normal mapping, with 45 passed for non-run animations. Any other count gives
        /// Direction.NULL.
        /// </summary>
        private Launch.Define.GameDefine.Direction GetAnimationByPos(Vector2 sPos, Vector2 ePos, int supportDir)
        {
            if (supportDir == 16)
            {
                if (AnimationName == ARMY_RUN)
                {
                    return MathTools.GetAnimationRunByPos(sPos, ePos);
                }
                else
                {
                    return MathTools.GetAnimationNormalByPos(sPos, ePos, 45f);
                }
            }
            else if (supportDir == 8)
            {
                if (AnimationName == ARMY_RUN)
                {
                    return MathTools.GetAnimationNormalByPos(sPos, ePos);
                }
                else
                {
                    return MathTools.GetAnimationNormalByPos(sPos, ePos, 45f);
                }
            }
            else if (supportDir == 5)
            {
                if (AnimationName == ARMY_RUN)
                {
                    return MathTools.GetAnimationNormalByPos(sPos, ePos);
                }
                else
                {
                    return MathTools.GetAnimationNormalByPos(sPos, ePos, 45f);
                }
            }

            return Launch.Define.GameDefine.Direction.NULL;
        }

        /// <summary>
        /// Projectile effects spawned by this army; each effect is handed this list through
        /// SetPool, and Destroy destroys every entry still present.
        /// </summary>
        private List<GameObject> shootObjects;
        /// <summary>
        /// Handles an animation key event. The clip's keyValue is split on ';' with empty parts
        /// dropped. Part 0 names an effect under the world-map effect path, and part 1 is parsed as
        /// a Vector3. This reads standPos, so a formation point must be assigned first.
        /// </summary>
        protected override void OnAnimationKeyHandler(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && mAnimation != null)
            {
                string animationKey = mAnimation.keyValue;
                if (!string.IsNullOrEmpty(animationKey) && gameObject != null)
                {
                    string[] keyBuilds = API.StringHelper.Split(animationKey, ';', StringSplitOptions.RemoveEmptyEntries);
                    // Fewer than two parts means no effect is spawned.
                    if (keyBuilds.Length >= 2)
                    {
                        string keyBuild = keyBuilds[0];
                        Vector3 offset = API.StringHelper.ParseVector3(keyBuilds[1]);
                        GameObject prefab = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, keyBuild), (VarStore)null) as GameObject;
                        if (prefab != null)
                        {
                            Transform trans = gameObject.transform.parent;
                            Vector3 worldCams = API.Camera.MainCamera.transform.TransformPoint(this.standPos.Position);
                            // Start and target are converted from the parent's local space to
                            // world space, so the effect flies from the formation point toward
                            // attackPos.
                            Vector3 worldA = trans.TransformPoint(this.standPos.Position);
                            Vector3 worldTargetA = trans.TransformPoint(this.attackPos);

                            GameObject effect = UnityEngine.Object.Instantiate(prefab, worldA, Quaternion.identity);
                            ShootWorldMapGravity shoot = effect.GetComponent<ShootWorldMapGravity>();
                            shoot.Init(worldA, worldTargetA);
                            shoot.SetPool(shootObjects);//保存物体与生命周期
                            effect.SetActive(true);

                        }
                    }
                }
            }
        }



    }
}

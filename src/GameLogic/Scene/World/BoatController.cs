/*
 * Wraps a pooled multi-direction boat sprite in a tilted holder object under a parent and animates
 * it by action name and facing. Moving toward a point picks a facing and also rotates the sprite
 * by the leftover angle. Attacks go through a shared ArmyPoint: only the boat at the front of the
 * point's queue is shown and fires. Attack key events spawn projectiles along the facing. Destroy
 * removes those projectiles, returns the sprite to its pool and destroys the holder. Attack does
 * nothing until GetStandPos has set a stand point.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Core.Helpers;
using GameDefine = Civilization.Launch.Define.GameDefine;
using CharacterController = Civilization.Launch.Utils.Character.CharacterController;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.Core.Pools;
using Civilization.GameLogic.Manager;
using Civilization.Core;

namespace Civilization.GameLogic.Scene.World {
    public class BoatController : CharacterController {
        public const string ARMY_RUN = "Run";
        /// <summary>
        /// Starting at NULL means the first position-based Play always differs from the current
        /// facing and loads a clip.
        /// </summary>
        public GameDefine.Direction direction = GameDefine.Direction.NULL;
        public Vector3 formationPos = Vector3.zero; //自身和父物体坐标中心的距离，中心队伍位置【即旗手的位置】
        public Vector3 martixFormationPos = Vector3.zero; //自身和父物体坐标中心的距离【阵型】

        /// <summary>
        /// standPos and attackPos are local to the holder's parent. Attack compares standPos with
        /// localPosition, and the key handler converts both positions through the parent transform.
        /// </summary>
        public MarchAttackManager attackManager;
        public ArmyPoint standPos;
        public Vector3 attackPos;

        public GameObject gameObject { get; private set; }

        #region private
        protected GameObject subGameObject;
        PrefabPools mPrefabPool;
        private MultidireData multidireData;
        private bool stopAttack = false;
        private string playingAction;
        private List<GameObject> shootObjects;
        /// <summary>
        /// Lift added to the world position in Move.
        /// </summary>
        private Vector3 offset = new Vector3(0, 0.1f, 0);

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parent">父物体</param>
        /// <param name="vec">中心偏移</param>
        public BoatController(GameObject parent, Vector3 vec, int boatStyle = 0, int boatLv = 1, string sortingLayerName = "Lower") {
            // The sorting order is 80 unless the style config has an entry for boatStyle, in which
            // case its OrderInLayer is used.
            int OrderInLayer = 80;
            StyleConfSerializer ser = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if(ser != null) {
                StyleConfInfo StyleInfo = ser.GetDataByID(boatStyle);
                if (StyleInfo != null) {
                    OrderInLayer = StyleInfo.OrderInLayer;
                }
            }
            // The holder, multidireData and characterData are set up only when the pool, a pooled
            // item and parent all exist. Otherwise gameObject stays null and most methods below do
            // nothing, although shootObjects is still created.
            mPrefabPool = API.GlobalPool.PopPool(GlobalPoolManager.GetBoatName(boatStyle, boatLv));
            if (mPrefabPool != null) {
                subGameObject = mPrefabPool.PopItem();
                if (subGameObject != null && parent != null) {
                    gameObject = new GameObject();
                    gameObject.transform.SetParent(parent.transform, false);
                    // The holder is scaled 1 by 2 and tilted 45 degrees about z inside the parent;
                    // the pooled sprite under it is scaled 300 times and centred.
                    gameObject.transform.localScale = new Vector3(1f, 2f, 1f);
                    gameObject.transform.localPosition = vec;
                    gameObject.transform.localRotation = Quaternion.Euler(0, 0, 45);
                    subGameObject.transform.SetParent(gameObject.transform, false);
                    subGameObject.transform.localScale = new Vector3(300f, 300f, 300f);
                    subGameObject.transform.localPosition = Vector3.zero;

                    multidireData = subGameObject.GetComponent<MultidireData>();
                    characterData = multidireData;
                }
            }
            shootObjects = new List<GameObject>();
            SetSortingLayer(sortingLayerName, OrderInLayer);
        }

        #region 图片设置
        /// <summary>
        /// Has an effect only when the pooled sprite's root object has a SpriteRenderer.
        /// </summary>
        private void SetSortingLayer(string sortingLayerName = "Lower", int sortingOrder = 1) {
            if (subGameObject != null) {
                SpriteRenderer sr = subGameObject.GetComponent<SpriteRenderer>();
                if (sr != null) {
                    sr.sortingLayerName = sortingLayerName;
                    sr.sortingOrder = sortingOrder;
                }
            }
        }
        private void SetActive(bool visible) {
            if (gameObject != null) {
                gameObject.SetActive (visible);
            }
        }
        #endregion

        public void Show() {
            if (gameObject != null) {
                SetActive(true);
            }
        }

        public void Hide() {
            if (gameObject != null) {
                SetActive(false);
            }
        }

        /// <summary>
        /// Always reloads, even when the name and direction are unchanged, and always uses the Run
        /// sound.
        /// </summary>
        public void Play(string animationName, GameDefine.Direction dire) {
            if(multidireData != null) {
                direction = dire;
                playingAction = animationName;
                if (UpdateAnimation(multidireData.GetAnimation(animationName, direction), multidireData.GetSound(ARMY_RUN))) {
                    Play();
                }
                else {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireData.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
        }

        public override bool Play(Vector3 cPos ,Vector3 tPos ) {
            if (multidireData != null) {
                // The angle is wrapped into [0, 360) to match GetAngleByDir. The sprite's world
                // rotation is set on every call to the heading minus the facing's base angle: a
                // facing of Up_Right (45) and a heading of 60 give a 15-degree rotation. Because
                // this is a world rotation, the holder's 45-degree tilt is not added to it.
                float angle = MathTools.GetAngle(cPos, tPos);
                if (angle < 0) {
                    angle += 360;
                }
                GameDefine.Direction direction = MathTools.GetAnimationNormalByPos(cPos, tPos);
                float tp = GetAngleByDir(direction);

                Quaternion rot = Quaternion.Euler(0, 0, 45);
                Vector3 axis = new Vector3(0, 0, 1);
                spriteAnimation.gameObject.transform.rotation = Quaternion.AngleAxis(angle-tp, axis);

                // The clip is reloaded only when the facing changes or a different action was
                // playing, and the method returns true only when that reload succeeds.
                if ( this.direction != direction || playingAction != ARMY_RUN ) {
                    this.direction = direction;
                    playingAction = ARMY_RUN;
                    if (UpdateAnimation(multidireData.GetAnimation(ARMY_RUN, direction), multidireData.GetSound(ARMY_RUN))) {
                        Play();
                        return true;
                    }else {
                        LogHelper.LogWarning("UpdateAnimation failed. ", multidireData.name, " direction = ", direction, " animationName = ", AnimationName);
                    }
                }
            }
            return false;
        } 

        public void Play(string animationName, Vector3 cPos, Vector3 tPos) {
            if (multidireData != null) {
                GameDefine.Direction direction = MathTools.GetAnimationNormalByPos(cPos, tPos);
                GameDefine.Direction dire = MathTools.GetAnimationRunByPos(cPos, tPos);
                // Reloads only when the facing or the action changes. Unlike Play(cPos, tPos), it
                // does not rotate the sprite.
                if (this.direction != direction || playingAction != animationName) {
                    this.direction = direction;
                    playingAction = animationName;
                    if (UpdateAnimation(multidireData.GetAnimation(animationName, direction), multidireData.GetSound(ARMY_RUN))) {
                        Play();
                        return;
                    }else {
                        LogHelper.LogWarning("UpdateAnimation failed. ", multidireData.name, " direction = ", direction, " animationName = ", AnimationName);
                    }
                }
            }
        }

        /// <summary>
        /// Base angle of each of the sixteen facings in 22.5-degree steps from Right, with Up at
        /// 90. NULL and any other value give 0.
        /// </summary>
        private float GetAngleByDir(GameDefine.Direction dir) {
            switch (dir) {
                case GameDefine.Direction.Right:
                    return 0f;
                case GameDefine.Direction.Right_UP_Right:
                    return 22.5f;
                case GameDefine.Direction.Up_Right:
                    return 45f;
                case GameDefine.Direction.Up_Up_Right:
                    return 67.5f;
                case GameDefine.Direction.Up:
                    return 90f;
                case GameDefine.Direction.Up_Up_Left:
                    return 112.5f;
                case GameDefine.Direction.Up_Left:
                    return 135f;
                case GameDefine.Direction.Left_Up_Left:
                    return 157.5f;
                case GameDefine.Direction.Left:
                    return 180f;
                case GameDefine.Direction.Left_Down_Left:
                    return 202.5f;
                case GameDefine.Direction.Down_Left:                                    
                    return 225f;
                case GameDefine.Direction.Down_Down_Left:
                    return 247.5f;
                case GameDefine.Direction.Down:
                    return 270f;
                case GameDefine.Direction.Down_Down_Right:
                    return 292.5f;
                case GameDefine.Direction.Down_Right:
                    return 315f;
                case GameDefine.Direction.Right_Down_Right:
                    return 337.5f;
                default:
                    return 0f;
            }
        }

        public void Attack() {
            // Needs a stand point and no earlier StopAttack. Only the boat at the front of the
            // point's queue acts, and the others are hidden. A front boat more than 25 local units
            // from the stand position is snapped onto it and does not fire on this call. Within 25
            // units it is shown and plays Attack toward attackPos.
            if (gameObject != null && !stopAttack && standPos != null) {
                if (standPos.Peek() == this) {
                    float d = Vector3.Distance(gameObject.transform.localPosition, standPos.Position);
                    if (d > 25f) {
                        gameObject.transform.localPosition = standPos.Position;
                    }
                    else {
                        SetActive(true);
                        Play("Attack", gameObject.transform.localPosition, attackPos);
                    }
                }
                else {
                    SetActive(false);
                }
            }
        }

        protected override void OnAnimationKeyHandler(BubbleEventBase bEvent) {

            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null) {
                if (mAnimation != null) {
                    string key = mAnimation.keyValue;

                    if (!string.IsNullOrEmpty(key)) {
                        if (gameObject != null) {
                            // The key is a ';'-separated list. The first entry is the effect asset
                            // name, and each later entry is parsed as a Vector3 offset, giving one
                            // projectile per offset. With fewer than two entries nothing is fired.
                            string[] values = API.StringHelper.Split(key, ';', System.StringSplitOptions.RemoveEmptyEntries);

                            if (values.Length >= 2) {
                                string effectName = values[0];
                                Transform tf = gameObject.transform.parent;

                                Vector3 camp = API.Camera.MainCamera.transform.TransformPoint(standPos.Position);
                                // Both points are local to the holder's parent, so they are turned
                                // into world positions through it.
                                Vector3 sPos = tf.TransformPoint(standPos.Position);
                                Vector3 aPos = tf.TransformPoint(attackPos);
                                GameObject obj = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, effectName), null) as GameObject;
                                if (obj != null) {
                                    for (int i = 1; i < values.Length; i++) {
                                        Vector3 pos = API.StringHelper.ParseVector3(values[i]);
                                        GameObject projectile =GameObject.Instantiate<GameObject>(obj, sPos, Quaternion.identity);
                                        if (projectile != null) {
                                            float tp = 0;
                                            // Only the eight main facings get a launch angle;
                                            // every in-between facing leaves tp at 0.
                                            switch (direction) {
                                                case GameDefine.Direction.Down:
                                                    tp = 270;
                                                    break;
                                                case GameDefine.Direction.Down_Right:
                                                    tp = 315;
                                                    break;
                                                case GameDefine.Direction.Right:
                                                    tp = 0f;
                                                    break;
                                                case GameDefine.Direction.Up:
                                                    tp = 90;
                                                    break;
                                                case GameDefine.Direction.Up_Right:
                                                    tp = 45;
                                                    break;
                                                case GameDefine.Direction.Down_Left:
                                                    tp = 225;
                                                    break;
                                                case GameDefine.Direction.Up_Left:
                                                    tp = 135;
                                                    break;
                                                case GameDefine.Direction.Left:
                                                    tp = 180;
                                                    break;
                                            }

                                            // Each offset is rotated about z by the launch angle
                                            // and added to the start point, so facing Up (90)
                                            // turns (1, 0, 0) into (0, 1, 0). The projectile is
                                            // also given that angle as its rotation.
                                            Vector3 offset = sPos + Quaternion.AngleAxis(tp, new Vector3(0, 0, 1)) * pos;
                                            projectile.transform.SetParent(null, false);
                                            projectile.transform.localRotation = Quaternion.Euler(0, 0, tp);
                                            ShootWorldMapGravity shootWorldMapGravity = projectile.GetComponent<ShootWorldMapGravity>();
                                            shootWorldMapGravity.Init(offset, aPos, null, null);
                                            // The projectile is handed the shootObjects list, and
                                            // Destroy walks that list to destroy every non-null
                                            // entry.
                                            shootWorldMapGravity.SetPool(shootObjects);
                                            projectile.SetActive(true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //移除、移动
        public void Pop() {
            // Pops the stand point's queue, which changes what Peek returns in Attack for the
            // boats sharing that point.
            if (standPos != null) {
                standPos.Pop();
            }
        } 

        public override void Destroy() {
            // Hiding comes first. Listed projectiles are then destroyed, the sprite returns to its
            // pool, and the holder is destroyed.
            Hide();
            if (shootObjects != null) {
                for (int i = 0; i < shootObjects.Count; i++) {
                    if (shootObjects[i] != null) {
                        GameObject.Destroy(shootObjects[i]);
                    }
                }
            }
            if (mPrefabPool != null) {
                mPrefabPool.PushItem(subGameObject);
                // Clearing the reference stops a second Destroy from pushing the same sprite back
                // again.
                mPrefabPool = null;
            }
            //subGameObject可由gameObject释放，只需释放gameObject，需要注意的就归属问题
            if (this.gameObject != null) {
                Helper.Asset.Destroy(gameObject);
                this.gameObject = null;
            }
            this.characterData = null;
            base.Destroy();
        }

        public void Move( Vector3 worldValue ) {
            if( this.gameObject!=null ) {
                // Places the holder in world space, lifted by offset.
                this.gameObject.transform.position = worldValue + offset;
            }
        }

        public void GetStandPos(uint tileId, bool city, Vector3 currentPos, Vector3 endPos) {
            // Queues this boat on the nearest point the attack manager returns for the tile and
            // stores endPos as the target for Attack and the key handler. gameObject and the
            // returned point are used without null checks, and nothing happens when there is no
            // attackManager.
            if (attackManager != null) {
                bool flag = true;
                ArmyPoint point = attackManager.GetNearestPoint(tileId, currentPos, endPos, flag, city, true);
                standPos = point;
                attackPos = endPos;
                gameObject.name = API.StringHelper.StringBuilder("Boat_", standPos.Position.ToString());
                point.Push(this);
            }
        }

        public void StopAttack() {
            // Clearing AnimationName and setting stopAttack makes every later Attack call return
            // at once; nothing in this class clears stopAttack again.
            AnimationName = string.Empty;
            Stop();
            stopAttack = true;
            SetActive(false);
        }
    }
}

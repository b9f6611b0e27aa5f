/*
 * Drives a multi-direction character's animation from an animation name and a facing. Each
 * accepted change reloads the clip for the current name and direction through the base
 * controller's UpdateAnimation. Position pairs are first turned into a direction: an eight-way
 * helper is used for units in a city and GetAnimationByPos elsewhere. Turns are throttled by the
 * character data's DireRate.
 */
using UnityEngine;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.Launch.Tools;
using Civilization.Core;
using Civilization.Launch.Utils;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Define;
using Civilization.Launch.Helpers;
using CharacterController = Civilization.Launch.Utils.Character.CharacterController;

namespace Civilization.GameLogic.Scene.World {
    public class ArmyController : CharacterController {
        public const string CHARACTER_RUN = "Run";

        public GameObject gameObject { get; private set; }
        public GameDefine.Direction direction = GameDefine.Direction.Right;
        protected MultidireData multidireCharacter;

        public Vector3 formationPos = Vector3.zero; //自身和父物体坐标中心的距离，中心队伍位置【即旗手的位置】
        private bool InnerCity; //是城内的部队吗?
        /// <summary>
        /// This constructor leaves gameObject unset, while the other sets it from the data and
        /// leaves InnerCity false. multidireCharacter is null when the data is not a MultidireData.
        /// </summary>
        public ArmyController(CharacterData data, bool bInnerCity) : base(data) {
            multidireCharacter = data as MultidireData;
            InnerCity = bInnerCity;
        }

        public ArmyController(CharacterData data) : base(data) {
            multidireCharacter = data as MultidireData;
            gameObject = data.gameObject;
        }
        public override void Init() {
            base.Init();
        }

        public override void AutoPlay() {
            if (multidireCharacter != null && multidireCharacter.autoPlay) {
                this.Play(CHARACTER_RUN);
            }
        }

        /// <summary>
        /// Returns false at once when the name is already current. The name is stored before
        /// loading, so a failed load is not retried by a later call with the same name.
        /// </summary>
        public override bool Play(string animationName) {
            if (AnimationName != animationName) {
                AnimationName = animationName;
                if (UpdateAnimation(multidireCharacter.GetAnimation(animationName, this.direction), multidireCharacter.GetSound(animationName))) {
                    this.Play();
                    return true;
                } else {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", this.direction, " animationName = ", AnimationName);
                }
            }
            return false;
        }

        public override bool Play(Vector3 cPos, Vector3 tPos) {
            // The chosen direction still goes through Play(Direction), which can ignore it under
            // the turn rate limit.
            GameDefine.Direction direction = this.InnerCity ? MathTools.Get8Direction(cPos, tPos) : GetAnimationByPos(cPos, tPos);
            return Play(direction);
        }

        /// <summary>
        /// Swaps the clip under the current direction first. Play(cPos, tPos) then turns toward the
        /// target and, if the turn is accepted, reloads the same name in the new direction.
        /// </summary>
        public void Play(Vector3 cPos, Vector3 tPos, string animationName) {
            if(AnimationName != animationName) {
                AnimationName = animationName;
                if (!UpdateAnimation(multidireCharacter.GetAnimation(animationName, direction), multidireCharacter.GetSound(animationName))) {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            Play(cPos, tPos);
        }

        public bool Play( GameDefine.Direction dire ) {
            // A turn happens only when the direction differs and at least DireRate seconds of real
            // time have passed since the last turn. Mirrored characters get Left and Right by
            // rotating the transform 180 or 0 degrees, and other directions keep the current
            // rotation.
            if( Time.realtimeSinceStartup - DireChangeLastTime >= this.characterData.DireRate && this.direction != dire ) {
                if( characterData.Mirror ) {
                    if( dire == GameDefine.Direction.Left ) {
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                    }else if( dire == GameDefine.Direction.Right ) {
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                    }
                }

                DireChangeLastTime = Time.realtimeSinceStartup;
                this.direction = dire;
                if( !UpdateAnimation( multidireCharacter.GetAnimation( AnimationName, this.direction ), multidireCharacter.GetSound( AnimationName ) ) ) {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction," animationName = ", AnimationName);
                }
                else {
                    return true;
                }
            }
            return false;
        }
        private Civilization.Launch.Define.GameDefine.Direction GetAnimationByPos( Vector2 sPos, Vector2 ePos) {
            // The heading is shifted by 45 degrees, wrapped into (-180, 180] and split into
            // 45-degree sectors centred on Right at 0. Example: 180 becomes 135, which is Up_Left;
            // 270 becomes 225, wraps to -135 and gives Down_Left.
            float angle = MathTools.GetAngle( sPos, ePos ) - 45;
            if( angle > 180 ) {
                angle -= 360;
            } else if( angle <= -180 ) {
                angle += 360;
            }
            if( angle<22.5&&angle>-22.5) {
                    return GameDefine.Direction.Right;
            }else if(angle>22.5&&angle<67.5) {
                return GameDefine.Direction.Up_Right;
            }else if(angle>67.5&&angle<112.5) {
                return GameDefine.Direction.Up;
            }else if(angle<157.5&&angle>112.5) {
                return GameDefine.Direction.Up_Left;
            }else if(angle>157.5||angle<-157.5) {
                return GameDefine.Direction.Left;
            }else if(angle<-112.5&&angle>-157.5) {
                return GameDefine.Direction.Down_Left;
            }else if(angle>-112.5&&angle<-67.5) {
                return GameDefine.Direction.Down;
            }else {
                return GameDefine.Direction.Down_Right;
            }
        }
    }
}

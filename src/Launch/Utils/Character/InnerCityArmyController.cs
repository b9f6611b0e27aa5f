/*
 * Drives a pooled soldier figure in the inner city that has separate animations for each facing
 * direction. The controller is built either from existing character data and a pool, or by taking
 * an object from the soldier pool for the side, soldier type and city style. The Play overloads
 * pick an animation by name and facing. When the data allows mirroring, JudgeAniDir maps
 * left-facing directions onto right-facing clips by rotating the transform. Turns are throttled by
 * the data's DireRate, and Destroy returns the object to its pool.
 */
using static Civilization.GameLogic.API;
using Civilization.Core.Pools;
using Civilization.Launch.Define;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Helpers;
using UnityEngine;
using API = Civilization.GameLogic.API;

namespace Civilization.Launch.Utils.Character
{

    public class InnerCityArmyController : CharacterController
    {
        public const string CHARACTER_RUN = "Run";
        protected MultidireData multidireCharacter;
        /// <summary>
        /// Current facing; JudgeAniDir reads this field, so it must be updated before clips are
        /// looked up.
        /// </summary>
        public GameDefine.Direction direction = GameDefine.Direction.Right;
        private PrefabPools prefabPools;
        public GameObject gameObject { get; private set; }
        public Vector3 formationPos = Vector3.zero;
        public InnerCityArmyController(CharacterData data, PrefabPools pools) : base(data)
        {
            multidireCharacter = data as MultidireData;
            prefabPools = pools;
            gameObject = data.gameObject;
        }
        /// <summary>
        /// Takes an object from the pool chosen by side, type and whether InnerCityStyle is 0,
        /// activates it, and links its MultidireData back to this controller. The pool lookup must
        /// succeed, because the object is used right after.
        /// </summary>
        public InnerCityArmyController(bool self, GameDefine.SoldierType type)
        {
            bool Style = API.Role.InnerCityStyle == 0;
            prefabPools = API.GlobalPool.PopSoldierPool(self, type, Style);
            if (prefabPools != null)
            {
                gameObject = prefabPools.PopItem();
            }
            gameObject.SetActive(true);
            MultidireData multidire = gameObject.GetComponent<MultidireData>();
            characterData = multidire;
            multidireCharacter = multidire;
            characterData.controller = this;
        }

        /// <summary>
        /// Scale defaults to 0.5. A non-empty InnerCitySoldierScale config value replaces it,
        /// parsed with 0 as the fallback; for example "0.8" gives a uniform scale of 0.8.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (gameObject != null)
            {
                float a = 0.5f;
                string Scale = API.Text.GetGameConfigString("InnerCitySoldierScale");
                if (!string.IsNullOrEmpty(Scale))
                {
                    a = Civilization.GameLogic.API.Tools.FloatParse(Scale, 0f);
                }
                bool Style = API.Role.InnerCityStyle == 0;
                gameObject.transform.localScale = Vector3.one * (Style ? a : a);
            }


        }
        /// <summary>
        /// The object goes back to its pool before base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            if (prefabPools!=null)
            {
                prefabPools.PushItem(gameObject);
            }
            base.Destroy();
        }
        /// <summary>
        /// Starts the Run clip only when the data's autoPlay flag is set.
        /// </summary>
        public override void AutoPlay()
        {
            if (multidireCharacter != null && multidireCharacter.autoPlay)
            {
                Play(CHARACTER_RUN);
            }
        }

        /// <summary>
        /// Acts only when the name differs from the current one, so repeating a name returns false
        /// without touching the clip. Returns true once the clip for the name and the current
        /// facing is loaded and started.
        /// </summary>
        public override bool Play(string animationName)
        {
            if (AnimationName != animationName)
            {
                AnimationName = animationName;
                if (UpdateAnimation(multidireCharacter.GetAnimation(animationName, JudgeAniDir(direction)), multidireCharacter.GetSound(animationName)))
                {
                    Play();
                    return true;
                }
                else
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            return false;
        }

        public override bool Play(Vector3 cPos, Vector3 tPos)
        {
            // The new facing is the 8-way direction from the current position to the target
            // position.
            GameDefine.Direction dir = MathTools.Get8Direction(cPos, tPos);
            return Play(dir);
        }
        /// <summary>
        /// First updates the clip for the new name at the old facing, then turns toward the target.
        /// The turn can be throttled, which leaves the old facing in place.
        /// </summary>
        public void Play(Vector3 cPos, Vector3 tPos, string animationName)
        {
            if (AnimationName != animationName)
            {
                AnimationName = animationName;
                if (!UpdateAnimation(multidireCharacter.GetAnimation(animationName, JudgeAniDir(direction)), multidireCharacter.GetSound(animationName)))
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            Play(cPos, tPos);
        }
        /// <summary>
        /// Turns only when DireRate seconds have passed since the last turn and only to a different
        /// direction. For example, with DireRate 0.3 and a turn at 10.0, a request at 10.2 is
        /// dropped and returns false. The turn time is recorded even when the clip update fails.
        /// </summary>
        public bool Play(GameDefine.Direction dire)
        {
            // 改变方向间隔
            if (Time.realtimeSinceStartup - DireChangeLastTime >= characterData.DireRate)
            {
                if (direction != dire)
                {
                    direction = dire;
                    GameDefine.Direction animationDir = JudgeAniDir(dire);
                    DireChangeLastTime = Time.realtimeSinceStartup;
                    if (!UpdateAnimation(multidireCharacter.GetAnimation(AnimationName, animationDir), multidireCharacter.GetSound(AnimationName)))
                    {
                        LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// When the data is mirrored, Left, Down_Left and Up_Left reuse the matching right-facing
        /// clip with the transform set to QUATERNION_180, and right-facing directions reset it to
        /// QUATERNION_0. The switch reads the direction field, not the argument. Other directions,
        /// or an unmirrored character, return the argument unchanged.
        /// </summary>
        private GameDefine.Direction JudgeAniDir(GameDefine.Direction dir)
        {
            GameDefine.Direction animationDir = dir;
            if (characterData.Mirror)
            {
                switch (direction)
                {
                    case GameDefine.Direction.Left:
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                        animationDir = GameDefine.Direction.Right;
                        break;
                    case GameDefine.Direction.Right:
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    case GameDefine.Direction.Down_Left:
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                        animationDir = GameDefine.Direction.Down_Right;
                        break;
                    case GameDefine.Direction.Down_Right:
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    case GameDefine.Direction.Up_Left:
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                        animationDir = GameDefine.Direction.Up_Right;
                        break;
                    case GameDefine.Direction.Up_Right:
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    default:
                        break;
                }
            }
            return animationDir;
        }
    }
}

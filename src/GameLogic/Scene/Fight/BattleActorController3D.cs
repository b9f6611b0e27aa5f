/*
 * Battle-specific animation controller: it names the animation states a battle actor can
 * cross-fade to and drives them through the base class's name-tracking playback. AutoPlay and
 * Start first enable the animator through the base class, then request Stand. SetGrey tints the
 * mesh through the shared material colour.
 */
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    public class BattleActorController3D : CharacterController3D
    {
        #region Const Properties

        public const string CHARACTER_STAND = "Stand";
        public const string CHARACTER_RUN = "Run";
        public const string CHARACTER_ATTACK = "Attack";
        public const string CHARACTER_DEATH = "Death";
        public const string CHARACTER_REMOTE_ATTACK = "RemoteAttack";
        public const string CHARACTER_MOVE_BACK = "MoveBack";
        public const string CHARACTER_MOVE_ATTACK = "MoveAttack";
        public const string CHARACTER_CHEER = "Cheer";
        public const string CHARACTER_LAND = "Land";
        public const string CHARACTER_FLY = "Fly";

        #endregion

        /// <summary>
        /// Passing a null animator leaves both base fields null, so colour and playback calls then
        /// do nothing or only log.
        /// </summary>
        public BattleActorController3D(Animator animator) : base(animator) { }

        public override void Init()
        {
            base.Init();
        }
        public override void AutoPlay()
        {
            base.AutoPlay();
            // Play only cross-fades when Stand is not already the recorded animation name.
            Play(CHARACTER_STAND);
        }

        public void SetGrey(bool grey)
        {
            // Color.grey is (0.5, 0.5, 0.5, 1), so either branch also resets alpha to 1.
            SetColor(grey ? Color.grey : Color.white);
        }

        public override void Start()
        {
            base.Start();

            AnimationName = CHARACTER_STAND;
            UpdateAnimation(AnimationName);
        }
    }
}

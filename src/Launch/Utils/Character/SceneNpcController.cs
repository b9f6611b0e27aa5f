/*
 * Base for the scene NPC controllers: it keeps the data as given and a facing that starts at
 * Right, and AutoPlay plays "Run", not "Stand", when the data has autoPlay set. Subclasses supply
 * the Play overloads that use the facing.
 */
using UnityEngine;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Define;
using Civilization.Launch.Tools;
using Civilization.Launch.Event;

namespace Civilization.Launch.Utils.Character
{
    public class SceneNpcController : CharacterController
    {
        public const string CHARACTER_RUN = "Run";

        public const string CHARACTER_STAND = "Stand";


        protected CharacterData multidireCharacter;

        public GameDefine.Direction direction = GameDefine.Direction.Right;


        public SceneNpcController(CharacterData data) : base(data)
        {
            // Kept uncast, so any CharacterData type works here; subclasses cast their own copy.
            multidireCharacter = data;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void AutoPlay()
        {
            if (multidireCharacter != null && multidireCharacter.autoPlay)
            {
                // Resolves to the subclass's Play(string) override.
                Play(CHARACTER_RUN);
            }
        }
    }
}

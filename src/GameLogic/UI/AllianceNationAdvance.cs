/*
 * Declares a panel created under the name "AllianceNationAdvance". Its show, hide and destroy
 * hooks only call the base panel's versions, and its only definition of its own is the close event
 * ID.
 */
using UnityEngine;

using UnityEngine.UI;



using Civilization.Core;

using Civilization.GameLogic.Service;


using Civilization.Core.Interface;

using Civilization.Core.Helpers;

using Civilization.Core.Var;




using Civilization.Launch.Interface;

using Civilization.Core.Event;

using Civilization.Launch.Event;

using UnityEngine.UI.Extends;



namespace Civilization.GameLogic.UI

{
    public class AllianceNationAdvance : IPanel

    {
        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum EventID
        {
            /// <summary>
            /// The explicit value fixes close's integer form at 99001, whatever order the enum's
            /// members are in.
            /// </summary>
            close = 99001,
        }


        /// <summary>
        /// Passes the panel name to the base constructor and sets up no fields.
        /// </summary>
        public AllianceNationAdvance()

            : base("AllianceNationAdvance")

        {



        }



        public override void OnStart()

        {

            



        }



        public override void OnShow(VarStore varStore = null)

        {

            base.OnShow();

        }



        



        public override void OnHide()

        {

            base.OnHide();

        }



        public override void OnDestroy()

        {

            base.OnDestroy();

        }



    }

}

/*
 * Task tip entry built on ISubUI. OnStart finds the text, the bg button and the finish effect
 * under its game object and hooks up the button. Each click then dispatches a ChooseTask bubble
 * event whose VarStore holds the stored TaskMainInfo first and the game object's name second.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;

using UnityEngine;

using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class TaskTipItem : ISubUI
    {
        public CText mTextContent;
        public Button btnChoose;
        private GameObject mFinishEffect;

        public const int ChooseTask = 2001;

        private TaskMainInfo mItem;
        
        public TaskTipItem(GameObject go)
            : base(go,0,false,false)
        {
        }

        public override void OnStart()
        {
            mTextContent = this.GetChild<CText>("bg/Text");

            btnChoose = this.GetChild<Button>("bg");

            mFinishEffect = GetChild("Effect_UI_Task");
            
            btnChoose.onClick.AddListener(OnClickChoose);
        }

        private void OnClickChoose()
        {
            VarStore tempStore = VarStore.CreateVarStore();
            tempStore.AddObject(mItem);
            tempStore.AddString(mGo.name);

            BubbleEvent eventBueEvent = new BubbleEvent(ChooseTask, tempStore);

            DispatchEvent(eventBueEvent);
        }

        public override void OnDestroy()
        {
            // Unhooks the click before dropping the button reference, then lets the base finish
            // its own teardown.
            btnChoose.onClick.RemoveListener(OnClickChoose);

            mTextContent = null;
            btnChoose = null;
			
			base.OnDestroy();
        }
    }
}

/*
 * Action that plays a named animation on a pathing object, with the clip name and the target both
 * taken from the VarStore passed to DoAction.
 */
namespace Civilization.Logic.InnerCity.AI
{
    using Civilization.Core.Var;

    using Civilization.Lanuch.Serializer;


    public class AnimationAction : ActionBase
    {

        public AnimationAction()
      : base(ActionType.PlayAnimation)
        {

        }

        public override bool DoAction(int actionid, VarStore varStore = null)
        {
            if (varStore != null)
            {
                // Needs at least two entries: slot 0 an NpcActionInfo whose Params is the clip
                // name, slot 1 a PathingObject; otherwise nothing plays, yet true is still
                // returned.
                if (varStore.GetCount() > 1)
                {
                    NpcActionInfo mNpcActionInfo = varStore.GetObject(0) as NpcActionInfo;
                    PathingObject pathingObject = varStore.GetObject(1) as PathingObject;
                    if (mNpcActionInfo != null && pathingObject != null)
                    {
                        string strAniname = mNpcActionInfo.Params;
                        pathingObject.PlayAnimation(strAniname);
                    }
                }
            }
            return true;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }

}

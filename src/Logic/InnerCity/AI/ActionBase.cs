/*
 * Base for inner-city AI actions: each subclass fixes its ActionType through the constructor and
 * implements DoAction, which takes an action id and an optional VarStore of arguments.
 */
using UnityEngine;

using Civilization.Lanuch.Serializer;

using Civilization.Core.Interface;

using Civilization.Core.Var;

namespace Civilization.Logic.InnerCity.AI
{
    public abstract class ActionBase : IDestroy
    {
        private ActionType actionType;

        public ActionBase(ActionType type)
        {
            actionType = type;
        }

        public ActionType GetActionType()
        {
            return actionType;
        }

        public abstract bool DoAction(int actionid, VarStore varStore = null);

        public virtual void Destroy()
        {

        }
    }
}

/*
 * Plays a sound on an NPC when an AI rule fires: DoAction reads the action's config record and the
 * moving object from a VarStore, then passes the record's Params text to that object's PlayAudio.
 */
using Civilization.Core.Var;
using Civilization.Launch.Define;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using UnityEngine;
using UnityEngine.EventSystems;
using UGUI = UnityEngine.UI;
using Civilization.Core.Interface;

namespace Civilization.Logic.InnerCity.AI
{
    public class AudioAction : ActionBase
    {
        public AudioAction() : base(ActionType.PlayAudio)
        {
        }
        public override bool DoAction(int actionid, VarStore varStore = null)
        {
            // Needs at least two entries: slot 0 the NpcActionInfo and slot 1 the PathingObject,
            // the order PathingObjectAI fills them in; returns true even when nothing was played.
            if (varStore != null && varStore.GetCount() > 1)
            {
                NpcActionInfo npcActionInfo = varStore.GetObject(0) as NpcActionInfo;
                PathingObject pathingObject = varStore.GetObject(1) as PathingObject;
                if(npcActionInfo != null && pathingObject != null)
                {
                    string strAudio = npcActionInfo.Params;
                    pathingObject.PlayAudio(strAudio);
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

/*
 * Defers the death of killed actors until the effect fired by their attacker has finished. An
 * actor id goes in with AddAttacker, and only then does AddShoot accept its EffectInit and listen
 * for that effect's finish event. AddDeceased records each victim with the current game time. When
 * an effect finishes, OnEffectFinished drops the shoot and, the first time for that attacker,
 * removes the attacker and calls Dead on each victim it hit. Update calls Dead on any victim that
 * has been pending 1.5 seconds or longer.
 */
using Civilization.Launch.Event;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using API = Civilization.GameLogic.API;
using static Civilization.GameLogic.API;


namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// 特效管理容器
    /// </summary>
    public class AttackManager : EventDispatcher
    {
        /// <summary>
        /// shoots holds accepted effects, attackers holds the ids allowed to add them, and deads
        /// maps each pending victim to the game time it was recorded.
        /// </summary>
        List<EffectInit> shoots = new List<EffectInit>();
        List<int> attackers = new List<int>();
        Dictionary<Civilization.GameLogic.Scene.Fight.Actor, float> deads = new Dictionary<GameLogic.Scene.Fight.Actor, float>();
        public AttackManager()
        {

        }


        /// <summary>
        /// Each pending effect is destroyed before the list is emptied; pending victims are dropped
        /// without Dead being called.
        /// </summary>
        public void Clear()
        {
            if (shoots != null)
            {
                for (int i = 0; i < shoots.Count; i++)
                {
                    shoots[i].Destroy();
                }

                shoots.Clear();
            }

            if (attackers != null)
            {
                attackers.Clear();
            }

            if (deads != null)
            {
                deads.Clear();
            }

        }


        public override void Destroy()
        {
            shoots = null;
        }

        /// <summary>
        /// Duplicate ids are ignored.
        /// </summary>
        public void AddAttacker(int actorId)
        {
            if (!attackers.Contains(actorId))
            {
                attackers.Add(actorId);
            }
        }

        /// <summary>
        /// Returns false when the attacker was not registered or the victim is already pending. The
        /// attacker id is stored on the victim so that KillActor can match it; a victim with no
        /// attackMeActorId list is finished only by the timeout in Update.
        /// </summary>
        public bool AddDeceased(int attackActorId, Civilization.GameLogic.Scene.Fight.Actor dead)
        {

            if (attackers.Contains(attackActorId))
            {
                if (!deads.ContainsKey(dead))
                {
                    if (dead.attackMeActorId != null && !dead.attackMeActorId.Contains(attackActorId))
                    {
                        dead.attackMeActorId.Add(attackActorId);
                    }

                    deads.Add(dead, API.GameTime.Time);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True if any pending effect belongs to the actor; a linear scan over shoots.
        /// </summary>
        public bool CheckActorShoot(int actorId)
        {
            if (shoots != null)
            {
                for (int i = 0; i < shoots.Count; i++)
                {
                    EffectInit ef = shoots[i];

                    if (ef != null)
                    {
                        if (ef.actorId == actorId)
                        {
                            return true;
                        }
                    }

                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The attacker must be registered first. The Contains check keeps the listener from being
        /// added twice for the same effect.
        /// </summary>
        public void AddShoot(EffectInit effectInit)
        {
            if (attackers.Contains(effectInit.actorId) && !shoots.Contains(effectInit))
            {
                effectInit.AddEventListener(1001, OnEffectFinished);

                shoots.Add(effectInit);
            }
        }


        /// <summary>
        /// Only drops the reference; the effect is neither destroyed nor unsubscribed.
        /// </summary>
        public void RemoveShoot(EffectInit effectInit)
        {
            if (shoots != null && shoots.Contains(effectInit))
            {
                shoots.Remove(effectInit);
            }
        }



        /// <summary>
        /// Events that are not EffectInitEvent are ignored. The attacker is removed on its first
        /// finished effect, so later effects from the same actor are only removed from shoots.
        /// AddShoot rejects that actor until AddAttacker is called again.
        /// </summary>
        void OnEffectFinished(BubbleEventBase bEvent)
        {
            EffectInitEvent evt = bEvent as EffectInitEvent;
            if (evt != null)
            {
                var effect = evt.effect;
                if (effect != null)
                {
                    RemoveShoot(effect);
                    if (attackers.Contains(effect.actorId))
                    {
                        attackers.Remove(effect.actorId);
                        KillActor(effect.actorId);
                    }

                }
            }
        }


        void KillActor(int attackId)
        {
            if (deads != null)
            {
                // Victims are collected first and removed afterwards, because changing a
                // Dictionary during foreach throws.
                List<Civilization.GameLogic.Scene.Fight.Actor> removes = new List<GameLogic.Scene.Fight.Actor>();
                foreach (var iter in deads)
                {
                    if (iter.Key.attackMeActorId != null && iter.Key.attackMeActorId.Contains(attackId))
                    {
                        iter.Key.Dead();
                        removes.Add(iter.Key);
                    }
                }

                for (int i = 0; i < removes.Count; i++)
                {
                    if (deads.ContainsKey(removes[i]))
                    {
                        deads.Remove(removes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Example: a victim recorded at game time 10.0 is still pending at 11.4 and is finished at
        /// 11.5 or later.
        /// </summary>
        public void Update()
        {
            List<Civilization.GameLogic.Scene.Fight.Actor> removes = new List<GameLogic.Scene.Fight.Actor>();
            foreach (var iter in deads)
            {
                if (API.GameTime.Time - iter.Value >= 1.5f)
                {
                    iter.Key.Dead();
                    removes.Add(iter.Key);
                }


            }

            for (int i = 0; i < removes.Count; i++)
            {
                if (deads.ContainsKey(removes[i]))
                {
                    deads.Remove(removes[i]);
                }
            }
        }




    }
}

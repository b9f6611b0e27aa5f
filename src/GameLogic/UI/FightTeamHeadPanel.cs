/*
 * Battle overlay panel that keeps a floating head for each team and shows crit, dodge and hurt
 * popups over the fight. OnStart finds and hides the template objects. OnShow goes through
 * SetBattleData, which reads optional guide dialog data and builds an EffectManager from the fight
 * and UI cameras, then registers a late-update callback so the HeadManager is updated each frame.
 * CreateTeam clones the head template per team. PlayEffect and RefreshInfo pop pooled effects and
 * listen for their finished event, and OnEffectFinishedHandler detaches the listeners and pushes
 * each effect back into the pool.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Scene.Fight;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Core.Interface;
using Civilization.Launch.Native;
using Civilization.Core.Helpers;
using UnityEngine;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Define;

namespace Civilization.GameLogic.UI
{
    public class FightTeamHeadPanel : IPanel
    {
        /// <summary>
        /// Treatment has no case in GetEffect, so requesting it yields null and nothing plays.
        /// </summary>
        public enum EffectType
        {
            Dodge,
            Crit,
            Treatment,
        }

        /// <summary>
        /// Templates only; they stay hidden and copies are what appear on screen.
        /// </summary>
        GameObject mHeadItem = null;
        GameObject mCritBlue = null;
        GameObject mDodgeBlue = null;
        GameObject mCritRed = null;
        GameObject mDodgeRed = null;
        GameObject mHurt = null;
        GameObject mTreatment = null;

        HeadManager headManager;
        Camera uiCamera;
        Camera fightCamera;
        /// <summary>
        /// Mirrors the heads added to headManager so the panel can loop over them and drop dead
        /// ones.
        /// </summary>
        List<FightTeamHead> mTeamHeads;
        EffectManager effectManager;
        DGuideBattleDialogInfo mDialogInfo;

        public FightTeamHeadPanel() : base("FightTeamHeadPanel", true)
        {
        }

        public override void OnStart()
        {
            headManager = new HeadManager();
            // Starts with room for 20 heads and grows past that if needed.
            mTeamHeads = new List<FightTeamHead>(20);

            //getobject
            mHeadItem = GetChild("HeadItem");
            mHeadItem.SetActive(false);
            mCritBlue = GetChild("CritBlue");
            mCritBlue.SetActive(false);
            mDodgeBlue = GetChild("DodgeBlue");
            mDodgeBlue.SetActive(false);
            mCritRed = GetChild("CritRed");
            mCritRed.SetActive(false);
            mDodgeRed = GetChild("DodgeRed");
            mDodgeRed.SetActive(false);
            mHurt = GetChild("Hurt");
            mHurt.SetActive(false);
            mTreatment = GetChild("Treatment");
            mTreatment.SetActive(false);
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Runs before the base show so the cameras and effect manager exist first.
            SetBattleData(varStore);
            base.OnShow();
            API.LateUpdateFrame.Add(this, OnEnterFrame);
        }

        public void SetBattleData(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                // The dialog info is read from slot 1. An empty store keeps the previous
                // mDialogInfo, while an object of another type sets it to null through the cast.
                var data = varStore.GetObject(1);
                if (data != null)
                {
                    mDialogInfo = data as DGuideBattleDialogInfo;
                }
            }
            fightCamera = API.Camera.FightCamera;
            uiCamera = API.Camera.UICamera;
            // A new manager each call, so any pool from an earlier show is dropped.
            effectManager = new EffectManager(Canvas, fightCamera, uiCamera);
        }

        void OnEnterFrame(BubbleEventBase bEvent)
        {
            if (null != headManager)
            {
                headManager.Update(ref fightCamera, ref uiCamera);
            }
        }

        public override void OnHide()
        {
            API.UpdateFrame.Remove(this);
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Removes the late-update callback that OnShow registered.
            API.LateUpdateFrame.Remove(this);
            base.OnDestroy();
        }

        public void CreateTeam(Team team, TeamData teamData)
        {
            if (null != mHeadItem && null != teamData)
            {
                // Copies the head template under the same parent without keeping world position,
                // at unit scale.
                GameObject cellObj = Helper.Asset.Instantiate(mHeadItem) as GameObject;
                cellObj.SetActive(true);
                cellObj.transform.SetParent(mHeadItem.transform.parent, false);
                cellObj.transform.localScale = Vector3.one;
                cellObj.transform.localPosition = GameDefine.VECTOR2_MAX;

                FightTeamHead teamHead = new FightTeamHead(Canvas, cellObj, team, teamData);
                // The dead event lets the panel drop this head from both lists.
                teamHead.AddEventListener(FightTeamHead.TEAM_DEAD, OnTeamDeadHandler);
                teamHead.AddEventListener(FightTeamHead.ON_CLICK_HERO, OnClickHeroHandler);
                headManager.Add(teamHead);
                mTeamHeads.Add(teamHead);
                // Visibility follows the battle-name setting; SetHeadNameActive reapplies it
                // later.
                teamHead.SetActive(API.Setting.ShowBattleNameState);
                // A guide dialog plays only when dialog info came in with OnShow.
                if (mDialogInfo != null)
                    teamHead.PlayDialog(mDialogInfo.GetDialogByHero(teamData.heroId), mDialogInfo.ShowSeconds);
            }
        }

        public void PlayEffect(EffectType effectType, Vector3 position, VarStore varStore)
        {
            // A missing store, or a non-Actor in slot 1, returns without playing anything.
            if (varStore == null)
                return;

            Actor actor = varStore.GetObject(1) as Actor;
            if (actor == null)
                return;
            EffectBase effect = GetEffect(effectType, position, actor.showDirection);
            if (effect != null)
            {
                // The listener is added on every pop and removed in OnEffectFinishedHandler, so a
                // reused effect does not call the handler twice.
                effect.AddEventListener(DispatchEventDefine.BATTLE_EVENT_EFFECT_FINISHED, OnEffectFinishedHandler);
                effect.Play(varStore);
            }
        }

        private EffectBase GetEffect(EffectType effectType, Vector3 position, Direction showDir)
        {
            switch (effectType)
            {
                case EffectType.Crit:
                    // The default Direction picks the blue template and any other direction the
                    // red one, e.g. a crit with the default direction pops a CritEffect from
                    // mCritBlue.
                    return effectManager.PopEffect<CritEffect>(showDir == default(Direction) ? mCritBlue : mCritRed, position);
                case EffectType.Dodge:
                    return effectManager.PopEffect<DodgeEffect>(showDir == default(Direction) ? mDodgeBlue : mDodgeRed, position);
                default:
                    return null;
            }
        }

        private void OnEffectFinishedHandler(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                // The finished event carries the effect itself, which is read back here.
                EffectBase effect = evt.data.GetObject() as EffectBase;
                if (effect != null)
                {
                    // Detaches every listener before pooling so the next PlayEffect adds a single
                    // one again.
                    effect.RemoveEventListeners();
                    effectManager.PushEffect(effect);
                }
            }
        }

        public void Clear()
        {
            // Only empties the lists; the pooled effect objects are not destroyed here.
            effectManager.Clear();
            headManager.Clear();
            mTeamHeads.Clear();
        }

        public override void Destroy()
        {
            // Only the effect manager is released; it cannot be used after this.
            effectManager.Destroy();
        }

        void OnClickHeroHandler(BubbleEventBase bEvent)
        {
        }

        void OnTeamDeadHandler(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (null != evt)
            {
                VarStore data = evt.data;
                if (null != data)
                {
                    FightTeamHead teamHead = data.GetObject() as FightTeamHead;
                    if (null != teamHead)
                    {
                        // The Contains guard keeps a repeated dead event from removing the head
                        // from headManager twice.
                        if (mTeamHeads.Contains(teamHead))
                        {
                            mTeamHeads.Remove(teamHead);
                            headManager.Remove(teamHead);
                        }
                    }
                }
            }
        }

        public void SetHeadNameActive()
        {
            for (int i = 0; i < mTeamHeads.Count; i++)
            {
                // Reapplies the battle-name setting to every head still alive.
                mTeamHeads[i].SetActive(API.Setting.ShowBattleNameState);
            }
        }

        public void RefreshInfo()
        {
            for (int i = 0; i < mTeamHeads.Count; i++)
            {
                FightTeamHead head = mTeamHeads[i];
                if (head != null)
                {
                    // Refresh runs first so HurtSoldierCount reflects the latest data before the
                    // check.
                    head.Refresh();
                    if (head.HurtSoldierCount > 0)
                    {
                        // A hurt popup appears at the head's world position only when soldiers
                        // were lost, e.g. a count of 3 shows one popup with text "3".
                        EffectBase effect = effectManager.PopEffect<HurtEffect>(mHurt, head.postion3D);
                        if (effect != null)
                        {
                            effect.AddEventListener(DispatchEventDefine.BATTLE_EVENT_EFFECT_FINISHED, OnEffectFinishedHandler);
                            VarStore vars = VarStore.CreateVarStore();
                            // Store order matters: the count string goes first, then the head's
                            // direction as an int.
                            vars.AddString(head.HurtSoldierCount.ToString());
                            vars.AddInt(head.showDirection);
                            effect.Play(vars);
                        }
                    }
                }
            }
        }
    }
}

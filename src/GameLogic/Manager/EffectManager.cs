/*
 * Plays effects described by an EffectSerializer. Init requests the serializer asynchronously, and
 * Play does nothing until it has arrived. Each Play creates an Effect, which loads its asset,
 * instantiates it under the given parent with the configured local transform, plays the optional
 * sound, and then dispatches Effect_Play_Finished. The manager listens for that event to drop the
 * Effect from its list and destroy it.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Manager
{
    /// <summary>
    /// effect manager
    /// </summary>
    public class EffectManager
    {
        EffectSerializer effectSerializer = null;

        List<Effect> effects = null;

        public EffectManager()
        {
            effects = new List<Effect>();
        }

        public void Init()
        {
            // OnSerializerLoaded stores the result. If the serializer is of the wrong type, it
            // logs a warning and effectSerializer stays null.
            API.Serial.GetSerializerAsync<EffectSerializer>(OnSerializerLoaded);
        }

        private void OnSerializerLoaded(string strSerializerName, Lanuch.Serializer.Serializer serializer, Core.Var.VarStore varStore)
        {
            EffectSerializer tmpEffectSerializer = serializer as EffectSerializer;
            if (tmpEffectSerializer != null)
            {
                this.effectSerializer = tmpEffectSerializer;
            }
            else
            {
                Launch.Helpers.LogHelper.LogWarning("EffectManager::OnSerializerLoaded failed. strSerializerName = " + strSerializerName);
            }
        }

        public void Play(int effectId, Transform parent)
        {
            // Play silently does nothing before the serializer has loaded and for ids that
            // GetEffectInfo cannot find.
            if (effectSerializer != null)
            {
                EffectInfo effectInfo = effectSerializer.GetEffectInfo(effectId);
                if (effectInfo != null)
                {
                    Effect effect = new Effect(effectInfo, parent);
                    effects.Add(effect);
                    // The listener is attached after the constructor has started the asset load.
                    // When that load calls back synchronously, the finished event goes out before
                    // this listener exists.
                    effect.AddEventListener(EffectEvent.Effect_Play_Finished, OnEffectFinishedHandler);
                }
            }
        }

        void OnEffectFinishedHandler(BubbleEventBase bEvent)
        {
            EffectEvent effectEvent = bEvent as EffectEvent;
            if (effectEvent != null)
            {
                if (effectEvent.effect != null)
                {
                    effectEvent.effect.RemoveEventListener(EffectEvent.Effect_Play_Finished, OnEffectFinishedHandler);
                    // The Contains check means only effects still tracked here are destroyed, so a
                    // second finished event for the same effect does nothing.
                    if (effects.Contains(effectEvent.effect))
                    {
                        effects.Remove(effectEvent.effect);
                        effectEvent.effect.Destroy();
                    }
                }
            }

        }

        public void Clear()
        {
            // Only empties the list. It does not call Destroy on the effects or remove the
            // listeners attached to them.
            effects.Clear();
        }
    }

    class Effect : EventDispatcher
    {
        /// <summary>
        /// Given a fresh GUID per effect, so the timer name for each effect's delayed sound is
        /// distinct.
        /// </summary>
        string Time_Guid_Key = string.Empty;

        EffectInfo effectInfo = null;

        Transform parent = null;

        public Effect(EffectInfo effectInfo, Transform parent)
        {
            this.Time_Guid_Key = System.Guid.NewGuid().ToString();
            this.effectInfo = effectInfo;
            this.parent = parent;
            // Loading starts in the constructor, and OnEffectLoadCallBack places the result.
            Helper.Asset.LoadAssetAsync(effectInfo.LoadPath, OnEffectLoadCallBack, (Core.Var.VarStore)null);
        }

        public override void Destroy()
        {
            base.Destroy();
            // effectInfo is nulled after base.Destroy. The load and timer callbacks check it and
            // do nothing if they arrive after Destroy.
            this.parent = null;
            this.effectInfo = null;
        }

        void OnEffectLoadCallBack(UnityEngine.Object oAsset, string strFileName, Core.Var.VarStore varStore)
        {
            if (oAsset != null && effectInfo != null)
            {
                // The new instance is placed under parent. Its position, rotation and scale are
                // set as local values from EffectInfo, with Rotation given as Euler angles.
                GameObject effectGo = GameObject.Instantiate(oAsset) as GameObject;
                if (effectGo != null)
                {
                    effectGo.transform.SetParent(parent);
                    effectGo.transform.localPosition = effectInfo.Position;
                    effectGo.transform.localRotation = Quaternion.Euler(effectInfo.Rotation);
                    effectGo.transform.localScale = effectInfo.Scale;
                    // Finished is sent after the sound when a sound id is set, and at once otherwise.
                    if (!string.IsNullOrEmpty(effectInfo.SoundId))
                    {
                        if (effectInfo.SoundTime > 0)//播放 音效延迟
                        {
                            // The delayed sound goes through a one-off timer named by
                            // Time_Guid_Key. OnTimerSoundHandler plays the sound and then
                            // dispatches the finished event.
                            Helper.Timer.CreateNormalTimer(Time_Guid_Key, effectInfo.SoundTime, OnTimerSoundHandler, (Core.Var.VarStore)null);
                        }
                        else
                        {
                            API.Sound.PlayUIAudio(effectInfo.SoundId);
                            DispatchEvent(new EffectEvent(EffectEvent.Effect_Play_Finished, this));
                        }
                    }
                    else
                    {
                        DispatchEvent(new EffectEvent(EffectEvent.Effect_Play_Finished, this));
                    }
                }
            }
        }

        void OnTimerSoundHandler(Core.Var.VarStore varStore)
        {
            // When the effect was destroyed before the timer fired, effectInfo is null, so neither
            // the sound nor the finished event happens.
            if (effectInfo != null)
            {
                API.Sound.PlayUIAudio(effectInfo.SoundId);
                DispatchEvent(new EffectEvent(EffectEvent.Effect_Play_Finished,this));
            }
        }
    }


    class EffectEvent : BubbleEventBase
    {
        /// <summary>
        /// Event id that Effect dispatches once its asset is placed and any sound has started.
        /// EffectManager listens for it.
        /// </summary>
        public const int Effect_Play_Finished = 10001;

        public Effect effect { get; private set; }
        public EffectEvent(int eventtype,Effect effect)
            : base(eventtype)
        {
            this.effect = effect;
        }
    }
}

/*
 * Pools UI effects for reuse and places them on the canvas from world positions. PopEffect takes
 * an idle effect matching both the requested type and the prefab's name, or builds a new one from
 * a copy of the prefab; either way it is reset with Init and positioned. PushEffect hides, clears
 * and stores an effect, ignoring one already pooled. UpdatePos projects the world point through
 * the main camera into the canvas's local space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class EffectManager
    {
        private Canvas mCanvas = null;
        private Camera mMainCamera = null;
        private Camera mUiCamera = null;
        /// <summary>
        /// Holds only idle effects; an effect handed out by PopEffect is not in this list until
        /// pushed back.
        /// </summary>
        public List<EffectBase> Effects;

        public EffectManager(Canvas canvas, Camera mainCamera, Camera uiCamera)
        {
            mCanvas = canvas;
            mMainCamera = mainCamera;
            mUiCamera = uiCamera;
            Effects = new List<EffectBase>();
        }

        public void Clear()
        {
            Effects.Clear();
        }

        public void Destroy()
        {
            // Effects is null afterwards, so Clear, PopEffect and PushEffect cannot be used again.
            Effects = null;
            mCanvas = null;
            mMainCamera = null;
            mUiCamera = null;
        }

        public EffectBase PopEffect<T>(GameObject prefab, Vector3 position) where T : EffectBase
        {
            EffectBase effect;
            for (int i = 0; i < Effects.Count; i++)
            {
                // The name check separates variants of one type, e.g. a CritEffect made from
                // CritBlue is not returned for CritRed.
                if (Effects[i] is T && Effects[i].Name == prefab.name)
                {
                    effect = Effects[i];
                    // Taken out of the pool so the same instance cannot be handed out twice.
                    Effects.RemoveAt(i);

                    effect.Init();
                    UpdatePos(position, ref effect);
                    return effect;
                }
            }

            effect = Activator.CreateInstance<T>();
            GameObject effectObj = GameObject.Instantiate(prefab, prefab.transform.parent);
            // Instantiate gives the copy a "(Clone)" suffix; restoring the prefab's name lets the
            // pool lookup match it later.
            effectObj.name = prefab.name;
            effect.Create(effectObj);

            effect.Init();
            UpdatePos(position, ref effect);
            return effect;
        }

        public void PushEffect(EffectBase effect)
        {
            // Prevents a second push from adding the same effect twice.
            if (!Effects.Contains(effect))
            {
                effect.Active = false;
                effect.Clear();
                Effects.Add(effect);
            }
        }

        private void UpdatePos(Vector3 position3D, ref EffectBase effect)
        {
            // Falls back to zero when any of the three is missing; the projection below may still
            // overwrite it.
            if (mMainCamera == null || mUiCamera == null || mCanvas == null)
            {
                effect.Position2D = Vector2.zero;
            }
            if (mMainCamera != null)
            {
                Vector3 screenPos = mMainCamera.WorldToScreenPoint(position3D);
                Vector2 localPos;
                // mUiCamera is only null-checked here; the conversion uses the canvas's
                // worldCamera. If the conversion fails, the position keeps its previous value.
                if (mUiCamera != null && mCanvas != null &&
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(mCanvas.transform as RectTransform, screenPos, mCanvas.worldCamera, out localPos))
                {
                    effect.Position2D = localPos;
                }
            }
        }
    }
}

/*
 * Manages one battle effect instance attached to a parent transform, from its configuration lookup
 * to its return to a pool. AddBuff or ExecuteBuff must run first: Create forms the effect id from
 * a suffix, reads its DBattleEffectInfo, rejects it by priority and sets the timers through
 * ResetLifeTime. Load then pops an instance from a PrefabPools keyed by the info's Name, creating
 * the pool on first use, and passes it to SetEffectGo. SetEffectGo parents the instance, resets
 * its animations and tints, and then either plays it or registers OnUpdateFrame. OnUpdateFrame
 * reveals delayed instances and destroys expired one-shot ones, and Destroy releases the instance.
 */
using UnityEngine;
using Civilization.Core.Pools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Define;
using Civilization.GameLogic.Define;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Scene.Fight
{
    public class Effect : EventDispatcher
    {
        /// <summary>
        /// Invoked at the end of SetEffectGo once an instance is in place; the returned bool is not
        /// read there.
        /// </summary>
        public delegate bool Loaded();
        Loaded mLoadedCallBack;

        /// <summary>
        /// Set by Create and SetParent and cleared by Destroy; SetEffectGo and
        /// PlayAnimAndParticleSys do nothing while it is null.
        /// </summary>
        Transform parent = null;
        string mEffectId;
        public string effectId
        {
            get { return mEffectId; }
        }

        DBattleEffectInfo m_effectInfo;

        /// <summary>
        /// False before Create has found an info; otherwise true only when the info's TurnDir is
        /// exactly 1.
        /// </summary>
        public bool TurnDir
        {
            get
            {
                if (m_effectInfo == null)
                {
                    return false;
                }
                return m_effectInfo.TurnDir == 1;

            }
        }

        /// <summary>
        /// The live instance, popped from the pool in Load and pushed back in Destroy.
        /// </summary>
        GameObject gameObject;
        TweenAlpha tweenAlpha;
        TweenColor tweenColor;
        SpriteRenderer spriteRenderer;

        private PrefabPools prefabPools;

        /// <summary>
        /// Collected with GetComponentsInChildren on the parent, so these arrays also hold
        /// components of anything else already under the same parent, not only this instance.
        /// </summary>
        NcCurveAnimation[] ncCurAniArr;
        NcUvAnimation[] ncUvAniArr;
        ParticleSystem[] particleSysArr;

        /// <summary>
        /// Read from the instance root in SetEffectGo; while it is null SetSortingLayer reports
        /// false.
        /// </summary>
        private MeshDeep meshDeep = null;

        protected PrefabPools mEffectPrefabPools;
        /// <summary>
        /// Set by Destroy; it makes Destroy run only once and stops OnUpdateFrame from acting
        /// afterwards.
        /// </summary>
        bool destroy = false;
        /// <summary>
        /// Both times are absolute values on the realtimeSinceStartup clock, so Time.timeScale does
        /// not stretch them.
        /// </summary>
        float destroyTime = 0;
        float delayTime = 0;
        /// <summary>
        /// True for Cycle 1 effects, which OnUpdateFrame never destroys.
        /// </summary>
        bool loop = false;
        /// <summary>
        /// When true, SetEffectGo leaves the instance inactive until OnUpdateFrame reaches
        /// delayTime.
        /// </summary>
        bool delayShow = false;


        const string Execute = "_Exe";
        /// <summary>
        /// Builds the same key that Create forms for ExecuteBuff, so callers can find the id of an
        /// executed effect.
        /// </summary>
        public static string GetExecuteSuffix(string effectId)
        {
            return API.StringHelper.StringBuilder(effectId, Execute);
        }
        const string Add = "_Add";
        /// <summary>
        /// Counterpart for AddBuff, built from the same arguments Create uses with the "_Add"
        /// suffix.
        /// </summary>
        public static string GetAddSuffix(string effectId)
        {
            return API.StringHelper.StringBuilder(effectId, Add);
        }


        /// <summary>
        /// Restarts the timers from the current time, so calling it again gives the effect a fresh
        /// lifetime. Example: at realtime 10 with DelayTime 0.5 and DestroyTime 2, delayTime
        /// becomes 10.5 and destroyTime 12.5. Returns false without an info or for a Cycle other
        /// than 0 or 1, though delayShow has already been set by then.
        /// </summary>
        public bool ResetLifeTime()
        {
            if (m_effectInfo != null)
            {

                if (m_effectInfo.DelayTime > 0)
                {
                    delayShow = true;
                    delayTime = UnityEngine.Time.realtimeSinceStartup + m_effectInfo.DelayTime;
                }
                else
                {
                    delayShow = false;
                }

                if (m_effectInfo.Cycle == 0)//一次性特效
                {
                    // The delay is added so that the effect stays visible for the full DestroyTime
                    // after it appears.
                    destroyTime = UnityEngine.Time.realtimeSinceStartup + m_effectInfo.DestroyTime + m_effectInfo.DelayTime;
                    loop = false;
                    return true;
                }
                else if (m_effectInfo.Cycle == 1)//BUFF特效
                {
                    // No destroyTime is set, so the owner must call Destroy to end a looping
                    // effect.
                    loop = true;
                    return true;
                }
                else
                {
                    LogHelper.LogWarning("Effect::Create effectInfo not found type Cycle = ", m_effectInfo.Cycle);
                }
            }
            return false;
        }

        /// <summary>
        /// parent and mEffectId are stored even when this returns false. An info whose Priority
        /// exceeds API.Setting.BattleEffectSetting is rejected before any timer is set, and a
        /// missing info makes ResetLifeTime return false.
        /// </summary>
        bool Create(string effect, Transform parent, string suffix)
        {
            this.parent = parent;
            spriteRenderer = parent.GetComponent<SpriteRenderer>();
            mEffectId = API.StringHelper.StringBuilder(effect, suffix);
            m_effectInfo = Battle.InsBattleRes.GetEffect(mEffectId);
            if (m_effectInfo != null && m_effectInfo.Priority > API.Setting.BattleEffectSetting)
            {
                return false;
            }
            return ResetLifeTime();
        }

        public bool AddBuff(string  effect, Transform parent)
        {
            return Create(effect, parent, Add);
        }


        public bool ExecuteBuff(string effect, Transform parent)
        {

            return Create(effect, parent, Execute);
        }

        /// <summary>
        /// Rewrites the alpha at both ends of the current colour tween so that it animates only the
        /// RGB channels at a fixed alpha; does nothing before a colour tween exists.
        /// </summary>
        public void SetAlpha(float value)
        {
            if (tweenColor != null)
            {
                Color from = tweenColor.from;
                from.a = value;
                Color to = tweenColor.to;
                to.a = value;
                tweenColor.from = from;
                tweenColor.to = to;
            }
        }

        /// <summary>
        /// The callback is stored first because SetEffectGo, reached from here, calls it. Without
        /// an info nothing is loaded and the callback never fires. Because of the as cast, a pool
        /// registered under this name with another type leaves mEffectPrefabPools null, and nothing
        /// is popped.
        /// </summary>
        public void Load(Loaded loadCallBack = null)
        {
            mLoadedCallBack = loadCallBack;
            if (m_effectInfo != null)
            {
                string poolName = m_effectInfo.Name;
                string modelName = API.StringHelper.StringBuilder(ResourceDefine.EffectSkillPathNew, m_effectInfo.Name);
                Pools pools;

                mEffectPrefabPools = null;
                if (Helper.Pool.TryGetPools(poolName, out pools))
                {
                    mEffectPrefabPools = pools as PrefabPools;
                }
                else
                {
                    // First use of this name: the prefab is fetched from the battle resources, and
                    // an instantiated copy becomes the new pool's template.
                    GameObject model = Battle.InsBattleRes.GetPrefab(poolName, ResourceDefine.EffectSkillPathNew);
                    if (model != null)
                    {
                        mEffectPrefabPools = Helper.Pool.Create(poolName, GameObject.Instantiate(model));
                    }
                    else
                    {

                        LogHelper.LogWarning(API.StringHelper.StringBuilder("Create ", poolName, " effect Pools failure"));
                    }
                }

                if (mEffectPrefabPools != null)
                {
                    gameObject = mEffectPrefabPools.PopItem();
                    SetEffectGo(gameObject);
                }
            }
        }

        /// <summary>
        /// Reads m_effectInfo and parent without checks, so it needs a successful Create. With
        /// Color set, the parent sprite tweens over 0.1 s toward ColorValue's RGB while keeping its
        /// own alpha, starting from FromColor.
        /// </summary>
        public void Show()
        {
            if (gameObject != null)
            {
                gameObject.SetActive(true);

            }

            if (m_effectInfo.Color && parent.gameObject != null)
            {
                var spriteRendererTarget = parent.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRendererTarget != null)
                {
                    Color c = spriteRendererTarget.color;
                    c.r = m_effectInfo.ColorValue.r;
                    c.g = m_effectInfo.ColorValue.g;
                    c.b = m_effectInfo.ColorValue.b;
                    tweenColor = TweenColor.Begin(parent.gameObject, 0.1f, c);
                    tweenColor.style = (UITweener.Style)m_effectInfo.ColorStyle;
                    tweenColor.from = m_effectInfo.FromColor;
                }
            }

        }

        /// <summary>
        /// Unlike Show, the tween back to white runs whenever the parent has a SpriteRenderer,
        /// whatever the info's Color flag; ColorStyle is still read, so an info is required.
        /// </summary>
        public void Hide()
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }

            if (parent.gameObject != null)
            {
                var spriteRendererTarget = parent.gameObject.GetComponent<SpriteRenderer>();

                if (spriteRendererTarget != null)
                {
                    tweenColor = TweenColor.Begin(parent.gameObject, 0.1f, Color.white);

                    tweenColor.style = (UITweener.Style)m_effectInfo.ColorStyle;
                }
            }
        }

        void OnBuffLoadComplete(Object oAsset, string strFileName, VarStore varStore)
        {
           
            if (!destroy)
            {

                if (oAsset != null)
                {
                    gameObject = Helper.Asset.Instantiate(oAsset) as GameObject;
                    SetEffectGo(gameObject);
                }
                else
                {
                    LogHelper.LogWarning("Effect::OnBuffLoadComplete load failed fileName = ", strFileName);
                }
            }

        }


        /// <summary>
        /// Registered by SetEffectGo for one-shot or delayed effects. The expiry check runs first
        /// and returns, so an effect destroyed in this frame is never revealed in the same frame.
        /// </summary>
        void OnUpdateFrame(BubbleEventBase bEvent)
        {
            if (!destroy)
            {
                if (!loop)
                {
                    if (Time.realtimeSinceStartup > destroyTime)
                    {

                        Destroy();
                        return;
                    }
                }
                // For a looping delayed effect only this reveal applies; it activates the instance
                // but does not call PlayAnimAndParticleSys.
                if (delayShow && gameObject != null && !gameObject.activeSelf)
                {
                    if (Time.realtimeSinceStartup >= delayTime)
                    {
                        gameObject.SetActive(true);
                        
                    }
                }

            }
        }

        /// <summary>
        /// The destroy flag makes repeated calls harmless.
        /// </summary>
        public override void Destroy()
        {
            if (!destroy)
            {
                base.Destroy();

                if (tweenAlpha != null)
                {
                    tweenAlpha.enabled = false;
                }

                if (tweenColor != null)
                {
                    tweenColor.enabled = false;
                    // Setting the value returns the parent sprite to white instead of leaving it
                    // tinted where the tween stopped.
                    tweenColor.value = Color.white;
                }

                if (mEffectPrefabPools != null)
                {
                    mEffectPrefabPools.PushItem(gameObject);
                    mEffectPrefabPools = null;
                }
                // Unregistering stops OnUpdateFrame from being called for this object.
                API.UpdateFrame.Remove(this);
                parent = null;

                destroy = true;
                mLoadedCallBack = null;
            }
        }

        /// <summary>
        /// 设置方向
        /// </summary>
        /// <param name="dir"></param>
        public void SetDir(GameDefine.Direction dir)
        {
            // Rotates the instance about the Z axis. Mirrored directions share an angle: Left and
            // Right both give 90, Down_Left and Down_Right give 45, and Up_Left and Up_Right give
            // 135, with Down at 0 and Up at 180. Any other value leaves the angle at 0.
            if (gameObject == null)
            {
                return;
            }

            float angle = 0f;
            switch (dir)
            {
                case GameDefine.Direction.Down:
                    {
                        angle = 0f;
                        break;
                    }
                case GameDefine.Direction.Down_Right:
                    {
                        angle = 45f;
                        break;
                    }
                case GameDefine.Direction.Right:
                    {
                        angle = 90f;
                        break;
                    }
                case GameDefine.Direction.Up:
                    {
                        angle = 180f;
                        break;
                    }
                case GameDefine.Direction.Up_Right:
                    {
                        angle = 135f;
                        break;
                    }
                case GameDefine.Direction.Down_Left:
                    {
                        angle = 45f;
                        break;
                    }
                case GameDefine.Direction.Up_Left:
                    {
                        angle = 135f;
                        break;
                    }

                case GameDefine.Direction.Left:
                    {
                        angle = 90f;
                        break;
                    }

                default:
                    break;
            }

            gameObject.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }


        /// <summary>
        /// 设置特效的父级节点，并重置特效的部件
        /// </summary>
        /// <param name="par">特效对象父级节点</param>
        public void SetParent(Transform par)
        {
            // A null parent is ignored. When an instance exists, it is moved under the new parent
            // at its local origin, its curve and UV animations are reset and its particles are
            // stopped. The alpha and colour tweens are then restarted on the new parent, so
            // m_effectInfo must be set by then.
            if(par == null)
            {
                return;
            }

            parent = par;
            if (gameObject != null)
            {
                // Passing false keeps the instance's local transform values relative to the new
                // parent.
                gameObject.transform.SetParent(parent, false);
                gameObject.transform.localPosition = Vector3.zero;

                particleSysArr = parent.GetComponentsInChildren<ParticleSystem>();
                ncCurAniArr = parent.GetComponentsInChildren<NcCurveAnimation>();
                ncUvAniArr = parent.GetComponentsInChildren<NcUvAnimation>();

                if (ncCurAniArr != null)
                {
                    for (int i = 0; i < ncCurAniArr.Length; i++)
                    {
                        ncCurAniArr[i].ResetAnimation();
                    }
                }

                if (ncUvAniArr != null)
                {
                    for (int i = 0; i < ncUvAniArr.Length; i++)
                    { ncUvAniArr[i].ResetAnimation(); }
                }
                for (int i = 0; i < particleSysArr.Length; i++)
                {
                    particleSysArr[i].Stop();
                }

                if (m_effectInfo.Alpha)
                {
                    tweenAlpha = TweenAlpha.Begin(parent.gameObject, m_effectInfo.AlphaDuration, m_effectInfo.AlphaValue, 0);
                    tweenAlpha.style = (UITweener.Style)m_effectInfo.AlphaStyle;
                }

                if (m_effectInfo.Color && parent.gameObject != null)
                {
                    var spriteRendererTarget = parent.gameObject.GetComponent<SpriteRenderer>();
                    if (spriteRendererTarget != null)
                    {
                        // The colour tween starts only on a fully opaque sprite, so a parent in
                        // the middle of a fade is not recoloured. The tween's start colour takes
                        // FromColor's RGB with the sprite's current alpha.
                        if (spriteRendererTarget.color.a >= 1)
                        {

                            Color c = spriteRendererTarget.color;
                            c.r = m_effectInfo.ColorValue.r;
                            c.g = m_effectInfo.ColorValue.g;
                            c.b = m_effectInfo.ColorValue.b;
                            tweenColor = TweenColor.Begin(parent.gameObject, m_effectInfo.ColorDuration, c);
                            tweenColor.style = (UITweener.Style)m_effectInfo.ColorStyle;
                            tweenColor.from = m_effectInfo.FromColor;
                            tweenColor.from.a = spriteRendererTarget.color.a;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 清除特效，在更改对象时调用
        /// </summary>
        public void ClearEffect()
        {
            // Unlike SetParent, the animation components are disabled rather than reset. Unlike
            // Destroy, the instance is not returned to the pool and the frame callback stays
            // registered.
            if (parent == null || gameObject == null)
            {
                return;
            }

            particleSysArr = parent.GetComponentsInChildren<ParticleSystem>();
            ncCurAniArr = parent.GetComponentsInChildren<NcCurveAnimation>();
            ncUvAniArr = parent.GetComponentsInChildren<NcUvAnimation>();

            if (ncCurAniArr != null)
            {
                for (int i = 0; i < ncCurAniArr.Length; i++)
                {
                    ncCurAniArr[i].enabled = false;
                }
            }

            if (ncUvAniArr != null)
            {
                for (int i = 0; i < ncUvAniArr.Length; i++)
                { ncUvAniArr[i].enabled = false; }
            }
            for (int i = 0; i < particleSysArr.Length; i++)
            {
                particleSysArr[i].Stop();
            }



            if (tweenAlpha != null)
            {
                tweenAlpha.enabled = false;
            }

            if (tweenColor != null)
            {
                tweenColor.enabled = false;
                tweenColor.value = Color.white;
            }
        }

        /// <summary>
        /// Returns true only when the instance root carried a MeshDeep component at SetEffectGo
        /// time.
        /// </summary>
        public bool SetSortingLayer(string layer, int sortingOrder)
        {
            if (meshDeep != null)
           {
                meshDeep.SetSorting(layer, sortingOrder);
                return true;
           }
            return false;
        }

        /// <summary>
        /// Common setup after an instance arrives; without a parent the instance is not adopted at
        /// all.
        /// </summary>
        void SetEffectGo(GameObject go)
        {
            if (parent == null || go == null)
            {
                return;
            }
            gameObject = go;
            // The instance is renamed to the full id, including its suffix.
            gameObject.name = effectId.ToString();
            gameObject.transform.SetParent(parent, false);
            // Activated now unless a delay is pending.
            gameObject.SetActive(!delayShow);
            gameObject.transform.localPosition = Vector3.zero;
            meshDeep = gameObject.GetComponent<MeshDeep>();

            particleSysArr = parent.GetComponentsInChildren<ParticleSystem>();
            ncCurAniArr = parent.GetComponentsInChildren<NcCurveAnimation>();
            ncUvAniArr = parent.GetComponentsInChildren<NcUvAnimation>();

            if (ncCurAniArr != null)
            {
                for (int i = 0; i < ncCurAniArr.Length; i++)
                {
                    ncCurAniArr[i].ResetAnimation();
                }
            }
         
            if (ncUvAniArr != null)
            {
                for (int i = 0; i < ncUvAniArr.Length; i++)
                { ncUvAniArr[i].ResetAnimation(); }
            }
            for (int i = 0; i < particleSysArr.Length; i++)
            {
                particleSysArr[i].Stop();
            }

            // Same setup as in SetParent: an alpha tween on the parent, and a colour tween only on
            // an opaque sprite.
            if (m_effectInfo.Alpha)
            {
                tweenAlpha = TweenAlpha.Begin(parent.gameObject, m_effectInfo.AlphaDuration, m_effectInfo.AlphaValue, 0);
                tweenAlpha.style = (UITweener.Style)m_effectInfo.AlphaStyle;
            }

            if (m_effectInfo.Color && parent.gameObject != null)
            {
                var spriteRendererTarget = parent.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRendererTarget != null)
                {
                    if (spriteRendererTarget.color.a >= 1)
                    {

                        Color c = spriteRendererTarget.color;
                        c.r = m_effectInfo.ColorValue.r;
                        c.g = m_effectInfo.ColorValue.g;
                        c.b = m_effectInfo.ColorValue.b;
                        tweenColor = TweenColor.Begin(parent.gameObject, m_effectInfo.ColorDuration, c);
                        tweenColor.style = (UITweener.Style)m_effectInfo.ColorStyle;
                        tweenColor.from = m_effectInfo.FromColor;
                        tweenColor.from.a = spriteRendererTarget.color.a;
                    }
                }
            }


            // The path taken, by case: Cycle 0 with any delay, or Cycle 1 with a delay, registers
            // OnUpdateFrame. Cycle 1 with no delay is never registered and plays at once.
            if (!loop || delayShow)
            {
                API.UpdateFrame.Add(this, OnUpdateFrame);
            }
            else
            {
                PlayAnimAndParticleSys();
            }

            // Fires after either path, even when the instance is still hidden by a delay.
            if (mLoadedCallBack != null)
            {
                mLoadedCallBack();
            }
        }


        /// <summary>
        /// Activates every direct child of the parent, including other effects that share it, then
        /// plays all particle systems gathered from the parent's hierarchy. It expects gameObject
        /// to be set.
        /// </summary>
        void PlayAnimAndParticleSys()
        {
            if(parent == null)
            {
                return;
            }

            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(true);
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            
            if (particleSysArr != null)
            {
                for (int i = 0; i < particleSysArr.Length; i++)
                {
                    particleSysArr[i].Play();
                }
            }
        }
    }
}

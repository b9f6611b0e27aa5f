/*
 * Shows an alliance building's effect prefab, chosen by building type from alliance building
 * config. It lights up to eight numbered child markers to match an army count. ChangeResult first
 * tries the shared CityPool under the prefab key; if the pool gives nothing, it loads and
 * instantiates the asset directly. Either way the instance is parented, scaled and rotated under
 * the host, and its sprites are moved onto the effect sorting layer. Disabled hands the instance
 * back to CityPool under its key.
 */
using UnityEngine;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Scene.World
{
    public class BuildEffect : DynamicEffect
    {
        private GameObject mEffect;
        private string strKey;
        private DAllianceBuildSer _AllianceBuildSer;

        private DAllianceBuildSer mAllianceBuildSer
        {
            get
            {
                // The serializer is fetched again whenever the cached one is missing or reports
                // empty data.
                if(_AllianceBuildSer == null || _AllianceBuildSer.DataIsEmpty())
                {
                    _AllianceBuildSer = API.Serial.GetXmlSerializer<DAllianceBuildSer>(string.Empty);
                }
                return _AllianceBuildSer;
            }
        }
        public BuildEffect(string id, int type, int count) : base(id, -1)
        {
            nArmyCount = count;
            // Starting at 0 lets the first ChangeResult run for any non-zero type; type 0 creates
            // nothing.
            nType = 0;
            ChangeResult(type);
        }

        public int nType { get; private set; }
        public int nArmyCount { get; private set;}

        private void SetEffectCount(int count)
        {
            if (mEffect != null)
            {
                nArmyCount = count;
                // Children T1 to T8 are toggled by index. A count of 3 shows T1, T2 and T3 and
                // hides T4 to T8. A count of 0 or less hides all eight, a count above 8 shows all,
                // and missing children are skipped.
                for (int i = 0; i < 8; ++i)
                {
                    string strNode = API.StringHelper.StringBuilder("T", i + 1);
                    GameObject posChild = API.UITools.GetChild(strNode, mEffect);
                    if (posChild != null)
                    {
                        if (i < nArmyCount)
                        {
                            posChild.SetActive(true);
                        }
                        else
                        {
                            posChild.SetActive(false);
                        }
                    }
                }
            }
        }

        public void ChangeResult(int type)
        {
            if (nType != type)
            {
                // Disabled must run before strKey changes, so the old instance is pushed under the
                // key it was popped with.
                Disabled();
                DAllianceBuildInfo ElementByType = mAllianceBuildSer.GetByType(type);
                if (ElementByType == null)
                    return;
                nType = type;
                strKey = ElementByType.EffectID;
                Actived();

                if (mEffect == null)
                {
                    // Fallback when CityPool gives no instance: a fresh copy is loaded
                    // synchronously. Disabled later pushes it into CityPool under the same key,
                    // just like a popped one.
                    var pObj = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, strKey), null) as GameObject;
                    if (pObj != null)
                    {
                        mEffect = Object.Instantiate(pObj);
                        SetPos();
                        SetLayer();
                        SetEffectCount(nArmyCount);
                    }
                }
            }
        }

        public void ResetEffect(int count)
        {
            if (mEffect != null)
            {
                SetPos();
                SetLayer();
                SetEffectCount(count);
            }
        }

        private void SetPos()
        {
            mEffect.transform.SetParent(gameObject.transform, false);
            // The Y scale is doubled and the effect is turned 45 degrees about Z, the same for
            // every type; position is reset to the host origin.
            mEffect.transform.localScale = new Vector3(1f, 2f, 1);
            mEffect.transform.localPosition = Vector3.zero;
            mEffect.transform.localEulerAngles = new Vector3(0, 0, 45);
        }

        private void SetLayer()
        {
            var items = mEffect.GetComponentsInChildren<SpriteRenderer>();
            for (var i = 0; i < items.Length; i++)
            {
                items[i].sortingLayerName = LayerSetting.GetEffectRenderLayerName();
            }
        }

        protected override void Actived()
        {
            if (mEffect == null &&!string.IsNullOrEmpty(strKey))
            {
                mEffect = API.CityPool.PopItem(strKey);
                if (mEffect != null)
                {
                    if (gameObject != null)
                    {
                        SetPos();
                        SetLayer();
                        SetEffectCount(nArmyCount);
                    }
                }
            }
        }

        protected override void Disabled()
        {
            if (mEffect != null)
            {
                // strKey is kept, so a later Actived pops the same effect again when it comes back
                // into view.
                API.CityPool.PushItem(strKey, mEffect);
                mEffect = null;
            }
        }

        public override void Destroy()
        {
            // The instance goes back to CityPool before the host object is destroyed.
            Disabled();
            if(gameObject != null)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            base.Destroy();
        }
    }
}

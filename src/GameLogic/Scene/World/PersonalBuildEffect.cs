/*
 * Shows a personal building's effect prefab, chosen by building type and level. It lights up to
 * eight numbered child markers to match an army count. ChangeResult looks up the level config and
 * tries the shared CityPool under the configured prefab name; if the pool gives nothing, it loads
 * and instantiates the asset directly. The instance is parented under the host with fixed scale
 * and rotation, and its sprites are put on the effect sorting layer. Destroy returns the instance
 * to CityPool, destroys the host and drops the cached serializer.
 */
using UnityEngine;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Scene.World
{
    public class PersonalBuildEffect : DynamicEffect
    {
        private GameObject mEffect;
        private string strKey;
        private DPersonalBuildInfoSer _PersonalBuildInfoSer;

        private DPersonalBuildInfoSer mPersonalBuildInfoSer
        {
            get
            {
                // The config serializer is fetched once and cached until Destroy clears it.
                if(_PersonalBuildInfoSer == null)
                {
                    _PersonalBuildInfoSer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
                }
                return _PersonalBuildInfoSer;
            }
        }
        public PersonalBuildEffect(string id, int buildType, int buildLevel, int count) : base(id, -1)
        {
            nArmyCount = count;
            // nBuildLv also starts at 0, so type 0 with level 0 creates nothing; any other pair
            // runs ChangeResult fully.
            nBuildType = 0;
            ChangeResult(buildType,buildLevel);
        }

        public int nBuildType { get; private set; }
        public int nBuildLv { get; private set;}
        public int nArmyCount { get; private set;}

        private void SetEffectCount(int count)
        {
            if (mEffect != null)
            {
                nArmyCount = count;
                // A count of 5 shows T1 to T5 and hides T6 to T8. Counts of 0 or less hide all,
                // counts above 8 show all eight, and missing children are skipped.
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

        public void ChangeResult(int buildType,int buildLevel)
        {
            // A new type or a new level alone is enough to swap the effect, since each level's
            // config names its own prefab.
            if (nBuildType != buildType || nBuildLv != buildLevel)
            {
                // This runs before strKey is replaced, so the old instance returns under the key
                // it was taken with.
                Disabled();
                DPersonalBuildInfo.LvInfo buildLv = mPersonalBuildInfoSer.GetBuildLevelConfig(buildType,buildLevel);
                // With no config for the pair, the old effect is already returned and the stored
                // type and level stay as they were.
                if (buildLv == null)
                    return ;
                nBuildType = buildType;
                nBuildLv = buildLevel;
                strKey = buildLv.BuildingEffectPrefab;
                Actived();

                if (mEffect == null)
                {
                    // Direct load used when CityPool gives nothing. A later Disabled pushes the
                    // copy into CityPool, just like a pooled one.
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
            // Y is scaled by two and the effect is turned 45 degrees about Z; the local position
            // is reset to the host origin.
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
            if (mEffect == null && !string.IsNullOrEmpty(strKey))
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
                // strKey is kept, so Actived pops the same effect again when it comes back into
                // view.
                API.CityPool.PushItem(strKey, mEffect);
                mEffect = null;
            }
        }

        public override void Destroy()
        {
            Disabled();
            if(gameObject != null)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            // Dropping the cached serializer makes the next access fetch it again.
            _PersonalBuildInfoSer = null;
            base.Destroy();
        }
    }
}

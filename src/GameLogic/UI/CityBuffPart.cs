/*
 * Builds one section of a city's buff list, chosen by PartType: static buffs from an area's
 * climate and terrain, capture buffs from world-area config, or gain buffs from a BuffObject. Open
 * reads its input from slot 0 of the VarStore and sets the section title. The matching Get method
 * then looks each buff up through a serializer that is fetched on first use and cached in a field.
 * It clones the hidden template once per buff found, stacks the clones down from the top one
 * ItemHeight apart, and keeps them in list for Close, OnDestroy and GetHight.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Buff;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class CityBuffPart : ISubUI
    {
        /// <summary>
        /// Decides what Open expects in slot 0: an Area, an int area id, or a BuffObject.
        /// </summary>
        public enum PartType
        {
            STATICBUFF = 0,
            CAPTUREBUFF = 1,
            GAINBUFF = 2,
        }
        private CText PartName;
        private GameObject TemplateItem;

        //ItemHeight
        private float ItemHeight = 75f;

        /// <summary>
        /// Set by the constructor; defaults to STATICBUFF.
        /// </summary>
        private PartType Type = PartType.STATICBUFF;

        /// <summary>
        /// Each starts null and is fetched from API.Serial on first use; if the fetch returns null,
        /// that kind of lookup adds no rows.
        /// </summary>
        private ClimateBuffSerializer serializer;
        private BufferSerializer bufferSerializer;
        private WorldAreaSerializer worldAreaSerializer;
        private TerrainBuffSerializer terrainBuffSerializer;

        /// <summary>
        /// Every created row; GetHight counts it, and Close and OnDestroy walk it.
        /// </summary>
        List<CityBuffItem> list = new List<CityBuffItem>();

        public CityBuffPart(GameObject go, PartType partType) : base(go)
        {
            Type = partType;
        }

        public override void OnStart()
        {
            base.OnStart();
            PartName = GetChild<CText>("Type");
            TemplateItem = GetChild("Item");
            // The template stays hidden and only serves as the source for Instantiate.
            TemplateItem.SetActive(false);
        }

        /// <summary>
        /// store must be non-null; with a null or wrongly typed object in slot 0, the as casts
        /// yield null and the static and gain paths add nothing.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);

            switch (Type)
            {
                case PartType.STATICBUFF:
                    Area area = store.GetObject(0) as Area;
                    PartName.text = API.Text.GetUIString("UICityState001");
                    GetCityStaticBuff(area);
                    break;
                case PartType.CAPTUREBUFF:
                    int areaid = store.GetInt(0);
                    PartName.text = API.Text.GetUIString("UICityState002");
                    GetCapureBuff(areaid);
                    break;
                case PartType.GAINBUFF:
                    BuffObject bufferObject = store.GetObject(0) as BuffObject;
                    PartName.text = API.Text.GetUIString("UICityState003");
                    GetGainBuff(bufferObject);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the climate buff first, then the terrain buff. index advances only when a row is
        /// created, so rows have no gaps. Example: climate None plus a terrain with config gives
        /// one row at index 1, which is y = -75.
        /// </summary>
        private void GetCityStaticBuff(Area area)
        {
            if (area == null)
            {
                return;
            }

            int index = 1;

            //climate
            if (area.climate != Climate.None)
            {
                if (serializer == null)
                {
                    serializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
                }
                if (serializer != null)
                {
                    // The enum is cast to int to key the config lookup; a missing entry returns
                    // null and adds no row.
                    ClimateBuffInfo climateBuffInfo = serializer.GetClimateBuff((int)area.climate);
                    if (climateBuffInfo != null)
                    {
                        CityBuffItem item = CreatCityBuffItem(climateBuffInfo, index);
                        list.Add(item);
                        index += 1;
                    }
                }
            }
            //terrain
            if (area.layer != LayerSetting.TypeEnum.None)
            {
                if (terrainBuffSerializer == null)
                {
                    terrainBuffSerializer = API.Serial.GetSerializer<TerrainBuffSerializer>();
                }
                if (terrainBuffSerializer != null)
                {
                    TerrainBuffInfo info = terrainBuffSerializer.GetTerrainBuffInfo((int)area.layer);
                    if (info != null)
                    {
                        CityBuffItem item = CreatCityBuffItem(info, index);
                        list.Add(item);
                        index += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the area record, then adds its occupy buff and its area buff in that order,
        /// skipping empty ids and ids with no BufferInfo. Nothing is added when either serializer
        /// or the area record is missing.
        /// </summary>
        private void GetCapureBuff(int AreaId)
        {
            if (worldAreaSerializer == null)
            {
                worldAreaSerializer = API.Serial.GetSerializer<WorldAreaSerializer>();
            }

            if (bufferSerializer == null)
            {
                bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
            }

            if (worldAreaSerializer != null && bufferSerializer != null)
            {
                WorldAreaInfo info = worldAreaSerializer.GetWorldAreaInfo(AreaId);
                if (info != null)
                {
                    int index = 1;
                    if (!string.IsNullOrEmpty(info.OccupyBuffID))
                    {
                        BufferInfo buffInfo = bufferSerializer.GetBufferInfo(info.OccupyBuffID);
                        if (buffInfo != null)
                        {
                            list.Add(this.CreatCityBuffItem(buffInfo, index));
                            index += 1;
                        }
                    }
                    if (!string.IsNullOrEmpty(info.AreaBuffID))
                    {
                        BufferInfo buffInfo = bufferSerializer.GetBufferInfo(info.AreaBuffID);
                        if (buffInfo != null)
                        {
                            list.Add(this.CreatCityBuffItem(buffInfo, index));
                            index += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row per id in mBuffList, in list order; empty ids and ids missing from the
        /// buffer config are skipped without using up an index. Example: ids A, empty, B with both
        /// found give rows at index 1 and 2.
        /// </summary>
        private void GetGainBuff(BuffObject buffObject)
        {
            if (buffObject == null)
            {
                return;
            }
            if (buffObject.mBuffList == null || buffObject.mBuffList.Count == 0)
            {
                return;
            }

            if (bufferSerializer == null)
            {
                bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
            }

            if (bufferSerializer != null)
            {
                string BuffId = string.Empty;

                int index = 1;
                for (int i = 0; i < buffObject.mBuffList.Count; i++)
                {
                    BuffId = buffObject.mBuffList[i];
                    if (!string.IsNullOrEmpty(BuffId))
                    {
                        BufferInfo info = bufferSerializer.GetBufferInfo(BuffId);
                        if (info != null)
                        {
                            list.Add(this.CreatCityBuffItem(info, index));
                            index += 1;
                        }
                    }
                }
            }
        }

        //BufferInfo
        private CityBuffItem CreatCityBuffItem(BufferInfo bufferInfo, int index)
        {
            // Each overload clones the template and parents it under this part's object. It pins
            // the clone to a top-centre anchor at a fixed 100 by 56 size and moves it down by
            // ItemHeight times index; index 2 gives y = -150.
            GameObject obj = GameObject.Instantiate(TemplateItem);

            // Assigning transform.parent keeps the world transform, which is why rotation and
            // local scale are reset below.
            obj.transform.parent = mGo.transform;
            RectTransform rt = obj.GetComponent<RectTransform>();
            // With both anchors at the same point, sizeDelta is the row's actual size, and a
            // negative y moves it below the top edge.
            rt.anchorMax = new Vector2(0.5f, 1);
            rt.anchorMin = new Vector2(0.5f, 1);
            rt.sizeDelta = new Vector2(100, 56);
            rt.anchoredPosition3D = new Vector3(0, -ItemHeight * index, 0);
            obj.transform.rotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            // The row is opened at once with a store holding icon, name and description in the
            // order CityBuffItem.Open reads them.
            CityBuffItem item = new CityBuffItem(obj);
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(bufferInfo.BuffIcon);
            varStore.AddString(bufferInfo.Name);
            varStore.AddString(bufferInfo.BuffDes);
            item.Open(varStore);
            return item;
        }

        //ClimateBuffInfo
        private CityBuffItem CreatCityBuffItem(ClimateBuffInfo info, int index)
        {
            GameObject obj = GameObject.Instantiate(TemplateItem);

            // SetParent with false keeps the template's local values under the new parent rather
            // than its world position.
            obj.transform.SetParent(mGo.transform, false);
            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.anchorMax = new Vector2(0.5f, 1);
            rt.anchorMin = new Vector2(0.5f, 1);
            rt.sizeDelta = new Vector2(100, 56);
            rt.anchoredPosition = new Vector3(0, -ItemHeight * index, 0);
            obj.transform.rotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            CityBuffItem item = new CityBuffItem(obj);
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(info.BuffIcon);
            varStore.AddString(info.BuffName);
            varStore.AddString(info.BuffDes);
            item.Open(varStore);
            return item;
        }

        //TerrainBuffInfo
        private CityBuffItem CreatCityBuffItem(TerrainBuffInfo info, int index)
        {
            GameObject obj = GameObject.Instantiate(TemplateItem);

            // As in the BufferInfo overload, assigning the parent keeps world values, so rotation
            // and scale are reset after it.
            obj.transform.parent = mGo.transform;
            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.anchorMax = new Vector2(0.5f, 1);
            rt.anchorMin = new Vector2(0.5f, 1);
            rt.sizeDelta = new Vector2(100, 56);
            rt.anchoredPosition = new Vector3(0, -ItemHeight * index, 0);
            obj.transform.rotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            CityBuffItem item = new CityBuffItem(obj);

            // Terrain config fields go in the same icon, name, description order.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(info.BuffIcon);
            varStore.AddString(info.BuffName);
            varStore.AddString(info.BuffDes);
            item.Open(varStore);
            return item;
        }

        /// <summary>
        /// Closes each row before the part itself; the rows stay in list.
        /// </summary>
        public override void Close()
        {
            CityBuffItem item = null;
            for (int i = 0; i < list.Count; i++)
            {
                item = list[i];
                if (item != null)
                {
                    item.Close();
                }
            }
            base.Close();
        }

        /// <summary>
        /// Destroys each row and empties list, then calls Destroy on the climate serializer and
        /// drops the cached serializer references before base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            CityBuffItem item = null;
            for (int i = 0; i < list.Count; i++)
            {
                item = list[i];
                if (item != null)
                {
                    item.OnDestroy();
                }
            }

            list.Clear();

            if (serializer != null)
            {
                serializer.Destroy();
                serializer = null;
            }
            if (bufferSerializer != null)
            {
                bufferSerializer = null;
            }
            if (worldAreaSerializer != null)
            {
                worldAreaSerializer = null;
            }
            if (terrainBuffSerializer != null)
            {
                terrainBuffSerializer = null;
            }
            base.OnDestroy();
        }

        public float GetHight()
        {
            // Half an item of padding plus one ItemHeight per row; with 3 rows that is 37.5 + 225
            // = 262.5.
            return ItemHeight / 2 + list.Count * ItemHeight;
        }
    }
}

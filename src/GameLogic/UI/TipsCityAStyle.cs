/*
 * Builds the tooltip rows for an A-type city from a VarStore whose slots hold, by index, the
 * WorldBuildInfo (0), an optional WorldAreaSerializer (1), the terrain type (2), an optional
 * ClimateBuffSerializer (3) and an optional TerrainBuffSerializer (5). Create appends rows to the
 * inherited strValue list in display order: name, alliance, the area effect rows added by
 * AddBuffDes, then the climate, climate buff and terrain buff rows. Any serializer missing from
 * the store is fetched from API.Serial instead.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using static LayerSetting;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 主城提示
    /// </summary>
    public class TipsCityAStyle : RedeployTipsStyle
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public TipsCityAStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_A;
        }

        /// <summary>
        /// Create this style.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            // Runs the base setup before this method appends any rows.
            base.Create(varStore);

            // The as cast gives null both when slot 0 is empty and when it holds another type;
            // either way this method adds no rows.
            WorldBuildInfo infoBuild = varStore.GetObject(0) as WorldBuildInfo;
            if (infoBuild == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("WorldBuildInfo is NULL at TipsCityAStyle.Create()");
                return;
            }

            // A slot that is empty or holds another type falls back to the shared serializer, so
            // callers may leave slots 1, 3 and 5 unset.
            WorldAreaSerializer worldAreaSerializer = varStore.GetObject(1) as WorldAreaSerializer;
            if (worldAreaSerializer == null)
            {
                worldAreaSerializer = API.Serial.GetSerializer<WorldAreaSerializer>();
            }

            TypeEnum mType = (TypeEnum)varStore.GetInt(2);

            ClimateBuffSerializer climateBuffSerializer = varStore.GetObject(3) as ClimateBuffSerializer;
            if (climateBuffSerializer == null)
            {
                climateBuffSerializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            }

            // Name and alliance rows are skipped for null or empty strings, so a city without an
            // alliance shows no alliance line.
            if (!string.IsNullOrEmpty(infoBuild.Name))
            {
                strValue.Add(new TipsInfo(infoBuild.Name, TipsInfoType.Name, string.Empty));
            }

            if (!string.IsNullOrEmpty(infoBuild.AllianceName))
            {
                strValue.Add(new TipsInfo(infoBuild.AllianceName, TipsInfoType.Alliance, string.Empty));
            }

            // Besides returning the occupy buff text, AddBuffDes appends the area's effect rows,
            // so they sit between the alliance row and the climate row.
            string strDes = AddBuffDes(infoBuild, worldAreaSerializer);

            Area infoArea = WorldMapManager.Instance.GetArea((int)infoBuild.ServerX, (int)infoBuild.ServerY);
            int climate = (int)infoArea.climate;
            ClimateBuffInfo infoClimate = climateBuffSerializer.GetClimateBuff(climate);
            // Without climate data the method returns here, leaving out the climate, climate buff
            // and terrain rows.
            if (infoClimate == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("ClimateBuffInfo is NULL at TipsCityCStyle.Create()");
                return;
            }

            // The climate row text is the localized climate buff name followed by the localized
            // name of the terrain type's enum name.
            string str = API.StringHelper.StringBuilder(API.Text.GetUIString(infoClimate.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(str, TipsInfoType.Climate, string.Empty));


            //气候增益
            int step = varStore.GetInt(4);
            BufferInfo bufferInfoClimate = API.Buff.GetBufferInfo(infoClimate.BuffID);
            if (bufferInfoClimate != null)
            {
                strValue.Add(new TipsInfo(API.Text.GetBuffString(bufferInfoClimate.BuffDes), TipsInfoType.ClimateDesc, string.Empty));
            }

            //地形增益
            TerrainBuffSerializer terrainBuffSerializer = varStore.GetObject(5) as TerrainBuffSerializer;
            if (terrainBuffSerializer == null)
            {
                terrainBuffSerializer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            }

            // The terrain buff is chosen by the area's layer, and its BuffDes is shown as stored
            // under TipsInfoType.Name rather than through GetBuffString.
            TerrainBuffInfo infoTerrain = terrainBuffSerializer.GetTerrainBuffInfo((int)infoArea.layer);
            if (infoTerrain != null)
            {
                strValue.Add(new TipsInfo(infoTerrain.BuffDes, TipsInfoType.Name, string.Empty));
            }
        }

        /// <summary>
        /// Resolves the area id from the build's coordinates, appends one Stone row per effect of
        /// the area buff, and returns the localized occupy buff description, or an empty string
        /// when the area info or area buff lookup fails.
        /// </summary>
        private string AddBuffDes(WorldBuildInfo build, WorldAreaSerializer ser)
        {
            int id = WorldMapManager.Instance.GetAreaId(build.ServerX, build.ServerY);
            WorldAreaInfo info = ser.GetWorldAreaInfo(id);

            if (info == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("WorldAreaInfo is NULL at TipsCityBStyle.Create()");
                return string.Empty;
            }

            BufferInfo infoBuffEffect = API.Buff.GetBufferInfo(info.AreaBuffID);
            if (infoBuffEffect == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("BufferInfo is NULL at TipsCityBStyle.Create()");
                return string.Empty;
            }

            // EffectID is a comma list and empty entries are dropped, so "101,,102" yields the two
            // ids 101 and 102.
            string[] effects = API.StringHelper.Split(infoBuffEffect.EffectID, ',', System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < effects.Length; ++i)
            {
                // Each entry is parsed with 0 as the fallback; an id with no EffectTypeInfo is
                // logged and skipped without stopping the loop.
                EffectTypeInfo infoEffectType = API.Buff.GetEffectTypeInfo(API.StringHelper.IntParse(effects[i], 0));
                if (infoEffectType == null)
                {
                    Civilization.Launch.Helpers.LogHelper.LogError("EffectTypeInfo is NULL at TipsCityBStyle.Create()");
                    continue;
                }
                strValue.Add(new TipsInfo(API.Text.GetUIString(infoEffectType.Des), TipsInfoType.Stone, string.Empty));
            }

            // The occupy buff is read through BufferSerializer rather than API.Buff; a missing
            // serializer or entry gives an empty string.
            BufferSerializer serializer = API.Serial.GetSerializer<BufferSerializer>();
            if (serializer != null)
            {
                BufferInfo bInfo = serializer.GetBufferInfo(info.OccupyBuffID);
                if (bInfo != null)
                {
                    return API.Text.GetUIString(bInfo.BuffDes);
                }
            }
            return string.Empty;
        }
    }
}

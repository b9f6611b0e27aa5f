/*
 * Maps building type codes to the detail class that describes each building, and builds those
 * objects on demand. Init clears the table and fills it with either the main-city set or the
 * sub-city set, so only one set is registered at a time and Init must run before Create. Create
 * looks up a type code, instantiates the registered class by reflection and calls its Init with
 * the code and level, which starts that detail's own config load. Destroy empties the table.
 */
using System;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Logic.InnerCity;
namespace Civilization.GameLogic.BuildDetailsLogic
{
    public class BuildDetailFactory
    {
        /// <summary>
        /// Keyed by the BuildType value cast to int, so Create can take a raw int code; each value
        /// is the concrete BaseBuildDetail subclass to instantiate for that code.
        /// </summary>
        private Dictionary<int, Type> dictionary;

        public BuildDetailFactory()
        {
            dictionary = new Dictionary<int, Type>();
        }

        /// <summary>
        /// Calling Init again swaps sets: the Clear drops every entry from the previous call, so a
        /// code from the other set then makes Create return null.
        /// </summary>
        public void Init(bool MainCity)
        {
            dictionary.Clear();
            if (MainCity)
                RegisterMainCity();
            else
                RegisterSubCity();
        }

        /// <summary>
        /// Several codes can share one class; both BUILD_TYPE_TRAP and ASSIST_GENERAL map to
        /// TrapBuildDetail, and each instance learns which code it serves from the type argument
        /// passed to its Init.
        /// </summary>
        private void RegisterMainCity()
        {
            Register<CastleBuildDetail>(BuildType.BUILD_TYPE_CASTLE);
            Register<InfantryBuildDetail>(BuildType.BUILD_TYPE_REDIF_INFANTRY);
            Register<CavalryBuildDetail>(BuildType.BUILD_TYPE_REDIF_CAVALRY);
            Register<ArcherBuildDetail>(BuildType.BUILD_TYPE_REDIF_ARCHER);
            Register<BarracksBuildDetail>(BuildType.BUILD_TYPE_BARRACKS);
            Register<TavernBuildDetail>(BuildType.BUILD_TYPE_PUB);
            Register<EmbassyBuildDetail>(BuildType.BUILD_TYPE_EMBASSY);
            Register<CropFacBuildDetail>(BuildType.BUILD_TYPE_CROP_FAC);
            Register<WoodFacBuildDetail>(BuildType.BUILD_TYPE_WOOD_FAC);
            Register<MetalFacBuildDetail>(BuildType.BUILD_TYPE_METAL_FAC);
            Register<StoneFacBuildDetail>(BuildType.BUILD_TYPE_STONE_FAC);
            Register<TaxationBuildDetail>(BuildType.BUILD_TYPE_TAXATION);
            Register<TradeBuildDetail>(BuildType.BUILD_TYPE_TRADE);
            Register<StorageBuildDetail>(BuildType.BUILD_TYPE_STORAGE);
            Register<WallBuildDetail>(BuildType.BUILD_TYPE_WALL);
            Register<TechnologyBuildDetail>(BuildType.BUILD_TYPE_TECHNOLOGY_CENTER);
            Register<CultureBuildDetail>(BuildType.BUILD_TYPE_CULTURE_CENTER);
            Register<DrillGroundBuildDetail>(BuildType.BUILD_TYPE_DRILL_GROUND);
            Register<AllianceBarracksBuildDetail>(BuildType.BUILD_TYPE_ALLIANCE_BARRACKS);
            Register<TowerBuildDetail>(BuildType.BUILD_TYPE_BARTIZAN);
            Register<TrapBuildDetail>(BuildType.BUILD_TYPE_TRAP);
            Register<TrapBuildDetail>(BuildType.ASSIST_GENERAL);
            Register<FarmlandBuildDetail>(BuildType.BUILD_TYPE_FARMLAND);
            Register<MillBuildDetail>(BuildType.BUILD_TYPE_Mill);
            Register<MetalBuildDetail>(BuildType.BUILD_TYPE_METAL);
            Register<StoneBuildDetail>(BuildType.BUILD_TYPE_STONE);
            Register<InnerSeaTradeBuildDetail>(BuildType.BUILD_TYPE_SHIPYARD);
        }

        /// <summary>
        /// Some main-city classes are reused here, such as InfantryBuildDetail and WallBuildDetail,
        /// while others get Sub variants; SubFarmlandBuildDetail, SubMillBuildDetail,
        /// SubMetalBuildDetail and SubStoneBuildDetail each cover two codes in this set.
        /// </summary>
        private void RegisterSubCity()
        {
            Register<SubCastleBuildDetail>(BuildType.BUILD_TYPE_SUB_CASTLE);
            Register<InfantryBuildDetail>(BuildType.BUILD_TYPE_SUB_REDIF_INFANTRY);
            Register<CavalryBuildDetail>(BuildType.BUILD_TYPE_SUB_REDIF_CAVALRY);
            Register<ArcherBuildDetail>(BuildType.BUILD_TYPE_SUB_REDIF_ARCHER);
            Register<SubBarracksBuildDetail>(BuildType.BUILD_TYPE_SUB_COMMANDER_HOUSE);
            Register<SubTavernBuildDetail>(BuildType.BUILD_TYPE_SUB_PUB);
            Register<EmbassyBuildDetail>(BuildType.BUILD_TYPE_SUB_EMBASSY);
            Register<SubFarmlandBuildDetail>(BuildType.BUILD_TYPE_SUB_CROP_FAC);
            Register<SubMillBuildDetail>(BuildType.BUILD_TYPE_SUB_WOOD_FAC);
            Register<SubMetalBuildDetail>(BuildType.BUILD_TYPE_SUB_METAL_FAC);
            Register<SubStoneBuildDetail>(BuildType.BUILD_TYPE_SUB_STONE_FAC);
            Register<SubTaxationBuildDetail>(BuildType.BUILD_TYPE_SUB_TAXATION);
            Register<TradeBuildDetail>(BuildType.BUILD_TYPE_SUB_TRADE);
            Register<SubStorageBuildDetail>(BuildType.BUILD_TYPE_SUB_STORAGE);
            Register<WallBuildDetail>(BuildType.BUILD_TYPE_SUB_WALL);
            Register<TechnologyBuildDetail>(BuildType.BUILD_TYPE_SUB_TECHNOLOGY_CENTER);
            Register<CultureBuildDetail>(BuildType.BUILD_TYPE_SUB_CULTURE_CENTER);
            Register<DrillGroundBuildDetail>(BuildType.BUILD_TYPE_SUB_DRILL_GROUND);
            Register<AllianceBarracksBuildDetail>(BuildType.BUILD_TYPE_SUB_ALLIANCE_BARRACKS);
            Register<SubTowerBuildDetail>(BuildType.BUILD_TYPE_SUB_BARTIZAN);
            Register<SubTrapBuildDetail>(BuildType.BUILD_TYPE_SUB_TRAP);
            Register<SubFarmlandBuildDetail>(BuildType.BUILD_TYPE_SUB_FARMLAND);
            Register<SubMillBuildDetail>(BuildType.BUILD_TYPE_SUB_Mill);
            Register<SubMetalBuildDetail>(BuildType.BUILD_TYPE_SUB_METAL);
            Register<SubStoneBuildDetail>(BuildType.BUILD_TYPE_SUB_STONE);
        }

        /// <summary>
        /// The constraint guarantees that every stored type can be cast to BaseBuildDetail in
        /// Create. A duplicate key is logged and the first registration stays, so a second class
        /// for the same code is ignored rather than replacing the first.
        /// </summary>
        private void Register<T>(BuildType key) where T:BaseBuildDetail
        {
            if (dictionary != null)
            {
                if (!dictionary.ContainsKey((int)key))
                {
                    dictionary.Add((int)key, typeof(T));
                }
                else
                {
					      LogHelper.LogError(key,":has Contains");
                }
            }
        }
        /// <summary>
        /// Returns null when the code is unregistered, for example a sub-city code after
        /// Init(true). The new instance's Init gets the code and level; for the serializer-based
        /// details its data arrives later, in the callback that dispatches OnFinishInit.
        /// </summary>
        public BaseBuildDetail Create(int mBuildType, int Level)
        {
            Type type = null;
            if (dictionary.TryGetValue(mBuildType, out type) && type != null)
            {
                
                // CreateInstance needs a public parameterless constructor on the registered class.
                BaseBuildDetail mBaseBuildDetail = Activator.CreateInstance(type)as BaseBuildDetail;
                mBaseBuildDetail.Init(mBuildType, Level);
                return mBaseBuildDetail;
            }
            return null;
        }

        /// <summary>
        /// After Destroy, Create returns null for every code until Init is called again.
        /// </summary>
        public void Destroy()
        {
            if (dictionary != null)
                dictionary.Clear();
        }
    }
}

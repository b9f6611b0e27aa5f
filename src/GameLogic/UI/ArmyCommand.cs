using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The orders a tile's redeploy panel gives an army. Each is the march type that the army
    /// chooser reads first from the order's data.
    /// </summary>
    public enum ArmyCommand
    {
        ATTACK = MarchType.PURPOSE_TYPE_FIGHT,
        DEFEND = MarchType.PURPOSE_TYPE_Defend,
        /// <summary>
        /// 调动: the order carries the UID of the city the army moves to.
        /// </summary>
        HANG = MarchType.PURPOSE_TYPE_TRANSFER,
        TRANSPORT = MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT,
        CONTRUCT = MarchType.PURPOSE_TYPE_BUILD_FORT,
        FORCE_ATTACK = MarchType.PURPOSE_TYPE_STORM,
        AUTODEFEND = MarchType.PURPOSE_TYPE_AUTO_DEFEND,
        GATHER = MarchType.PURPOSE_TYPE_COLLECT,
        SIEZE = MarchType.PURPOSE_TYPE_SEARCH,
        TRAIN = MarchType.PURPOSE_TYPE_TRAIN,
        RELIEVE = MarchType.PURPOSE_TYPE_SALVAGE,
        PVP = MarchType.PURPOSE_TYPE_PVP,
        SEA_DEFEND = MarchType.PURPOSE_TYPE_SEA_DEFEND,
        SEARCH_TREASURE = MarchType.PURPOSE_TYPE_SINGULARITY_HUNT,
        SEARCH_SECRETS = MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS,
        ADDRESSING = MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING,
        GTEFFECT = MarchType.PURPOSE_TYPE_SINGULARITY_PROBE,
    }
}

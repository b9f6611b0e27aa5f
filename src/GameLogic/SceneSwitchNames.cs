namespace Civilization.GameLogic
{
    /// <summary>
    /// The origin a fight-report scene switch carries, read as a ReportFrom: the ranking, next
    /// after the report origins.
    /// </summary>
    public enum SwitchScenePlayerOrigin
    {
        Ranking = ReportFrom.FormationChallenge + 1,
    }

    /// <summary>
    /// The screen a switch to the world scene opens on: the world atlas, for a player with no
    /// city yet.
    /// </summary>
    public enum UIIndex
    {
        Atlas,
    }
}

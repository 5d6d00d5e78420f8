/// <summary>
/// Ten online menu panel values; None is zero, the default.
/// </summary>
public enum OnlineMenuPanel
{
    None,
    MainPanel,
    SelectionPanel,
    JoinRacePanel,
    CreatRacePanel,
    RankingPanelMain,
    RankingPanelExpanded,
    WorldRankingDetails,
    CountryRankingDetails,
    FriendRankingDetails
}

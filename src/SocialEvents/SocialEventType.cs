/*
 * Social event kinds for game milestones such as starting play, levelling up, purchases, win
 * streaks, and win, headshot or coin thresholds.
 */
namespace SocialEvents {
    public enum SocialEventType {
        StartPlaying,
        LevelUp,
        BuyNewWeapon,
        BuyNewCustomization,
        RewardedHotItem,
        TenWins,
        FiveHeadshots,
        WinStreak,
        ThousandYellowCoins,
        HundredRedCoins,
        PerfectWin,
        HardWin
    }
}

/*
 * Checks purchases, ads, the leaderboard and analytics by booting the game, driving their managers
 * through taps or direct calls and reading the lines they print to the console. Log captures
 * console output for the span of one using block. Tests that need the network wrap their body in
 * LocalServer, and the one without it shows that nothing is printed offline.
 */
using System;
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>The outside services as the game's own managers use them: purchases, ads, the
/// leaderboard and analytics.</summary>
public class ServicesTests : World
{
    /// <summary>
    /// Swaps Console.Out for a StringWriter until disposed, then restores the writer that was
    /// current when it was built, so nested uses must end in reverse order, as using blocks do.
    /// </summary>
    sealed class Log : IDisposable
    {
        readonly TextWriter m_old = Console.Out;
        readonly StringWriter m_text = new StringWriter();
        public Log() { Console.SetOut(m_text); }
        public string Text { get { return m_text.ToString(); } }
        public void Dispose() { Console.SetOut(m_old); }
    }

    [Fact]
    public void AStorePurchaseCreditsItsPackOnlyWhenPaid()
    {
        using (new LocalServer())
        {
            BootToMenu();
            int before = PlayerData.Instance.CurRiceBallNumber;
            // Tapping Pack3 only starts the purchase: rice balls stay unchanged and no error shows
            // until CompletePurchaseForTest completes it, which adds 200 and saves them.
            Tap("IapButton", "Packs/Pack3");
            Engine.Run(1f);
            Assert.Equal(before, PlayerData.Instance.CurRiceBallNumber);
            Assert.NotNull(Host.Find("IapPage/Close"));
            Assert.Null(Host.Find("Message/Text"));
            SoomlaStore.CompletePurchaseForTest();
            Assert.Equal(before + 200, PlayerData.Instance.CurRiceBallNumber);
            Engine.Reset();
            Make<PlayerData>().load();
            Assert.Equal(before + 200, PlayerData.Instance.CurRiceBallNumber);
        }
    }

    [Fact]
    public void RemoteSwitchesTurnTheAdsOnOrOff()
    {
        // For android version 2.0.11 the served settings turn m_adColonyVisiable off with the
        // string False and the other two on with the string True and a JSON true; with the first
        // off, no video ad is available.
        using (new LocalServer("{\"android\": {\"2.0.11\": {\"AdColony\": \"False\", \"Bead\": \"True\", \"Banner\": true}}}"))
        {
            BootToMenu();
            Assert.False(GameData.m_adColonyVisiable);
            Assert.True(GameData.m_interstitialVisiable && GameData.m_bannerVisiable);
            Assert.False(AdManager.Instance.VideoAdAvailable);
        }
    }

    [Fact]
    public void TheBannerShowsInAStageAndInterstitialsAndVideosPlay()
    {
        using (new LocalServer())
        using (Log log = new Log())
        {
            BootToMenu();
            Assert.True(GameData.m_adColonyVisiable && GameData.m_interstitialVisiable && GameData.m_bannerVisiable);
            Assert.True(AdManager.Instance.VideoAdAvailable);
            // The banner is shown during the stage and hidden only after leaving it; here
            // showVideoAd runs its callback before returning.
            Tap("StartButton", "StartButton");
            Play(10f);
            Assert.Contains("Ad: banner shown", log.Text);
            Assert.DoesNotContain("Ad: banner hidden", log.Text);
            bool continued = false;
            AdManager.Instance.showVideoAd(() => continued = true);
            Assert.True(continued);
            Assert.Contains("Ad: video played", log.Text);
            Tap("PauseButton", "Pause/Exit");
            Engine.Run(3f);
            Assert.Contains("Ad: banner hidden", log.Text);
            AdManager.Instance.showInterstitialAD();
            Assert.Contains("Ad: interstitial shown", log.Text);
        }
    }

    [Fact]
    public void WithoutTheNetworkNoAdShows()
    {
        using (Log log = new Log())
        {
            // With no LocalServer the round still scores, but neither ads nor analytics print a
            // line.
            StageManager stage = BootToGame();
            Play(10f);
            Assert.True(stage.m_rewardMgr.Score > 0);
            AdManager.Instance.showInterstitialAD();
            Assert.DoesNotContain("Ad:", log.Text);
            Assert.DoesNotContain("Flurry:", log.Text);
        }
    }

    [Fact]
    public void TheLeaderboardSignsInKeepsTheBestAndReplacesALowerLocalScore()
    {
        using (new LocalServer())
        using (Log log = new Log())
        {
            BootToMenu(pd => pd.Score = 500);
            Tap("SettingButton", "LanguageButton", "LanguagePage/EN");
            Engine.Run(3f);
            // Opening the ranking logs the click and stores the sign-in in LeaderboardAuthen;
            // after one frame the leaderboard shows the score sent with updateScore.
            Tap("RankingButton");
            Engine.Run(2f);
            Assert.Contains("Flurry: RankingClick", log.Text);
            Assert.Equal(1, PlayerPrefs.GetInt("LeaderboardAuthen"));
            MonoSingleton<LeaderboardMgr>.Instance.updateScore(900);
            Engine.Step(Host.FrameTime);
            MonoSingleton<LeaderboardMgr>.Instance.showLeaderboard();
            Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID: 900", log.Text);

            Engine.Reset();
            // A remote best of 1200 reported while the game is reset replaces the lower local
            // score on the next boot.
            Social.ReportScore(1200, "YOUR_LEADERBOARD_ID", ok => { });
            Host.Boot();
            Engine.Run(5f, Host.FrameTime);
            Assert.Equal(1200, PlayerData.Instance.Score);

            Tap("StartButton", "StartButton");
            Play(15f);
            Assert.True(Play(90f, e => false, () => Host.Find("NoContinue") != null));
            Tap("NoContinue");
            Engine.Run(3f);
            long best = 0;
            // After another round, the remote best read back exceeds 1200.
            Social.LoadScores("YOUR_LEADERBOARD_ID", scores => best = scores[0].value);
            Engine.Step(Host.FrameTime);
            Assert.True(best > 1200);

            // Signed in before, but offline at the start: the ranking button signs in again.
            Engine.Reset();
            // The server variable is cleared only for this boot, so the game starts offline and
            // the ranking tap must sign in again; only log text written after the tap, from shown
            // onward, is searched.
            string server = Environment.GetEnvironmentVariable("WWW_SERVER");
            Environment.SetEnvironmentVariable("WWW_SERVER", null);
            Host.Boot();
            Engine.Run(5f, Host.FrameTime);
            Environment.SetEnvironmentVariable("WWW_SERVER", server);
            int shown = log.Text.Length;
            Tap("RankingButton");
            Engine.Run(2f);
            Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID", log.Text.Substring(shown));
        }
    }

    [Fact]
    public void AnalyticsLogTheSuitsAchievementsAndEachRound()
    {
        using (new LocalServer())
        using (Log log = new Log())
        {
            // Suit2 at level 3 is logged as suit_1=3, and the round-end event carries the coin
            // slot of m_rewardItem.
            StageManager stage = BootToGame(pd => pd.setItem((int)GameData.Item.Suit2, 3));
            Assert.Contains("Flurry: SuitLV {suit_0=1, suit_1=3, suit_2=0", log.Text);
            Assert.Contains("Flurry: Achievement {achi_0=0", log.Text);
            Play(5f);
            int coins = (int)stage.m_rewardMgr.Coin;
            Assert.True(Play(90f, e => false, () => Host.Find("NoContinue") != null));
            Tap("NoContinue");
            Engine.Run(5f);
            Assert.Contains("Flurry: OnceStage {Coin=" + (int)GameData.m_rewardItem[0] + ", Item=[0,0,0,0], OnigiriUse=0, Score=", log.Text);
        }
    }
}

// Stand-in for the Google Play Games plugin (GooglePlayGames), a sign-in service: it does nothing.
// Social in the engine stand-in plays the signed-in leaderboard.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Activate() { return new PlayGamesPlatform(); }
    }
}

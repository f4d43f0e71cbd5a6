// Stand-in for the Unity engine (not Unity's code): the ad service, with no ad ready unless a setting names the result a shown ad ends with.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// The result every shown ad ends with; null: no ad is ready. Starts from the env var AD_RESULT (Finished, Skipped or Failed).
        public static ShowResult? standInResult { get; set; } = FromEnvironment();

        static ShowResult? FromEnvironment()
        {
            string env = Environment.GetEnvironmentVariable("AD_RESULT");
            if (env == "Finished") return ShowResult.Finished;
            if (env == "Skipped") return ShowResult.Skipped;
            if (env == "Failed") return ShowResult.Failed;
            return null;
        }

        internal static void Reset() { standInResult = FromEnvironment(); }

        public static bool IsReady(string placementId) { return standInResult.HasValue; }

        /// Ends at once with standInResult (Failed when no ad is ready).
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = standInResult ?? ShowResult.Failed;
            options.resultCallback(result);
        }
    }
}

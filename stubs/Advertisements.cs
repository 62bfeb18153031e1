// A stand-in for Unity Ads (UnityEngine.Advertisements), not the real thing: no ad plays. Show reports at once
// through ShowOptions.resultCallback, with ShowResult.Finished unless a test has set another result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        static bool initialized;
        /// tests: the result that every ad reports
        public static ShowResult resultForTests = ShowResult.Finished;
        public static bool isShowing => false;
        public static void Initialize(string gameId) => initialized = true;
        public static bool IsReady() => initialized;
        public static void Show(string placementId, ShowOptions showOptions) => showOptions.resultCallback?.Invoke(resultForTests);
    }
}

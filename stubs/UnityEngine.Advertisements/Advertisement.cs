// Stand-in for the Unity Ads package (headless ad service: shows nothing and reports the result of a view).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        /// <summary>Called with the result once the ad has been "shown".</summary>
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>The result the next shown ad reports; Finished (a full view) unless a test chooses otherwise.</summary>
        public static ShowResult nextResult = ShowResult.Finished;

        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }
        public static bool testMode { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        /// <summary>An ad is ready for any placement once the service is initialized.</summary>
        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        /// <summary>Shows nothing; reports nextResult through the callback at once (Failed if not initialized).</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = isInitialized ? nextResult : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }

        /// <summary>Back to a fresh, uninitialized service reporting Finished.</summary>
        public static void Reset()
        {
            isInitialized = false;
            gameId = null;
            testMode = false;
            nextResult = ShowResult.Finished;
        }
    }
}

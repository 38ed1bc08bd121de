// Stand-in for the ad service (UnityEngine.Advertisements). It serves no ads: nothing is ever ready and every
// Show fails.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        private static readonly List<IUnityAdsListener> _listeners = new List<IUnityAdsListener>();

        public static void AddListener(IUnityAdsListener listener)
        {
            if (listener != null && !_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public static void Initialize(string gameId, bool testMode = false)
        {
        }

        /// <summary>Always false: no ad is ever loaded.</summary>
        public static bool IsReady(string placementId)
        {
            return false;
        }

        /// <summary>Tells every listener at once that the placement is not ready and the show failed.</summary>
        public static void Show(string placementId)
        {
            foreach (IUnityAdsListener listener in _listeners.ToArray())
            {
                listener.OnUnityAdsDidError("Placement " + placementId + " is not ready");
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Failed);
            }
        }
    }
}

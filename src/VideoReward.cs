/*
 * Shows rewarded videos from the ad service's placementId placement; Show hands the ad's outcome
 * to the caller's callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos from the ad service.
/// </summary>
public class VideoReward : MonoBehaviour
{
    public string placementId = "rewardedVideo";

    static VideoReward instance;
    public static VideoReward Instance
    {
        get
        {
            // Searched for in the scene on each get until one is found; while none exists this
            // gives null.
            if (instance == null)
            {
                instance = FindObjectOfType<VideoReward>();
            }
            return instance;
        }
    }

    public bool IsReady()
    {
        return Advertisement.IsReady(placementId);
    }

    public void Show(System.Action<ShowResult> callback)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = callback;
        Advertisement.Show(placementId, options);
    }
}

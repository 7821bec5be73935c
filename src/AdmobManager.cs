/*
 * Loads and shows Google Mobile Ads rewarded videos and pays coins when one is watched. One
 * instance is kept across scene loads. Start hooks four event handlers and requests a first video
 * if the device has a network. ShowRewardAdd starts a coroutine that waits for a loaded video,
 * shows it and queues the next load. The rewarded handler sets the reward flag and credits coins
 * through MainMenuManager.FreeCoin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class AdmobManager : MonoBehaviour
{
    public static AdmobManager _instance;
    RewardBasedVideoAd rewardBasedVideo;
    public string rewardId;
    /// <summary>
    /// Set true by the rewarded callback and cleared by the next open, close or failed-load
    /// callback.
    /// </summary>
    public bool reward;

    public static AdmobManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // This runs before the duplicate check, so a second copy is also marked persistent and is
        // then destroyed.
        DontDestroyOnLoad(this);

        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            DestroyObject(gameObject);
        }
    }

    void Start()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // The failed-load handler requests again at once, so loading is retried after every
        // failure.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            RequestRewardBasedVideo();
        }
    }

    void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, rewardId);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        reward = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        reward = false;
        RequestRewardBasedVideo();
    }
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        reward = false;
    }
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        reward = true;
        // Coins go through the menu instance that ran Awake last, so the credit and its label
        // update land on the main menu's PlayerPrefs value and text.
        MainMenuManager.Instance.FreeCoin();
    }

    public void ShowRewardAdd()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine(ShowRewardAdWhenLoaded());
        }
    }
    IEnumerator ShowRewardAdWhenLoaded()
    {
        
        // Requests a video here too, in case none was requested while offline at start.
        if (!rewardBasedVideo.IsLoaded())
        {
            RequestRewardBasedVideo();
        }
        // Polls every frame; if no video ever loads, the coroutine keeps waiting.
        yield return new WaitUntil(() => rewardBasedVideo.IsLoaded());
        yield return new WaitForSeconds(0.1f);
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            // Queues the next video right after showing this one, so a later call may find one
            // already loaded.
            RequestRewardBasedVideo();
        }
    }

    
}

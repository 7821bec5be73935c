// Stand-in for Facebook's Audience Network SDK (AudienceNetwork): there is no ad network here. LoadAd loads
// the interstitial at once; Show only says that it is shown.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd
    {
        public Action InterstitialAdDidLoad;
        readonly string placementId;

        public InterstitialAd(string placementId) => this.placementId = placementId;

        public void LoadAd() => InterstitialAdDidLoad?.Invoke();

        public void Show() => Debug.Log("Interstitial " + placementId + " shown");
    }
}

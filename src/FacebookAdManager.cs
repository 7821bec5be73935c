using AudienceNetwork;
using UnityEngine;

/// <summary>
/// Keeps one instance across scene loads, like AdmobManager. When online it loads an interstitial;
/// ShowInterstitial shows a loaded one, then loads the next; with none, as when offline at start, it loads one.
/// </summary>
public class FacebookAdManager : MonoBehaviour
{
    public static FacebookAdManager Instance;
    public string interstitialId;
    InterstitialAd interstitialAd;
    bool isLoaded;

    void Awake()
    {
        DontDestroyOnLoad(this);

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyObject(gameObject);
        }
    }

    void Start()
    {
        LoadInterstitial();
    }

    void LoadInterstitial()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            interstitialAd = new InterstitialAd(interstitialId);
            interstitialAd.InterstitialAdDidLoad = delegate ()
            {
                isLoaded = true;
            };
            interstitialAd.LoadAd();
        }
    }

    public void ShowInterstitial()
    {
        if (isLoaded)
        {
            isLoaded = false;
            interstitialAd.Show();
            LoadInterstitial();
        }
        else if (interstitialAd == null)
        {
            LoadInterstitial();
        }
    }
}

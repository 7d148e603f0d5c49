/*
 * Runs AdColony rewarded videos and Google Mobile Ads banner and interstitial ads behind one
 * singleton. init works only when Common.hasInternet reports a connection, and every public show
 * or hide call returns early when it did not. Readiness comes from SDK callbacks: per-zone flags
 * for videos and load handlers for the banner and interstitial. The first interstitial is
 * requested from the banner's load or failure handler, and a new one is requested each time one
 * closes. After a video finishes, a cooldown counted down in Update blocks the next one.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager : MonoSingleton<AdManager>
{
    /// <summary>
    /// Callbacks queued by showVideoAd; onVideoFinished invokes all of them once and then clears
    /// the list, so a callback never fires for a later video as well.
    /// </summary>
    private System.Action OnVideoFinished;

    private bool m_enable = false;
    private bool m_bannerAvailable = false;
    private bool m_interstitialAvailable = false;
    /// <summary>
    /// Holds the caller's latest show or hide request even before the banner has loaded, so
    /// HandleAdLoaded can honour it later.
    /// </summary>
    private bool m_bannerShowing = false;

    private float m_videoDelayTimeMax = GameData.AdVideoDelayTimeMax;
    /// <summary>
    /// Seconds left before another video may play; reset to m_videoDelayTimeMax after each video
    /// and lowered by frame time in Update.
    /// </summary>
    private float m_videoDelayTimer;

    private BannerView m_bannerView;
    private InterstitialAd m_interstitial;

    // ad setting
    private string AdColonyAppVersion = "1.04.1";
    private string AdColonyAppID = "YOUR_ADCOLONY_APP_ID";
    private string AdColonyZoneID = "YOUR_ADCOLONY_ZONE_ID";
    private string AdColonyZone2ID = "YOUR_ADCOLONY_ZONE2_ID";
    private string adUnitBannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
    private string adUnitInterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// Maps each AdColony zone id to 1 when the SDK reports an ad ready there and 0 otherwise; it
    /// stays empty unless initAdColony runs.
    /// </summary>
    private Dictionary<string, int> m_videoAdAvailable = new Dictionary<string, int>();

    /// <summary>
    /// True only when the cooldown has run out and at least one zone holds 1, so with no zones
    /// registered it is always false.
    /// </summary>
    public bool VideoAdAvailable { get { return m_videoDelayTimer <= 0f && m_videoAdAvailable.ContainsValue(1); } }

	void Start () 
    {
	}
	
	void Update () 
    {
        if(m_videoDelayTimer > 0f)
        {
            m_videoDelayTimer -= Time.deltaTime;
        }
	}

    public void init()
    {
        // Connectivity is sampled once here, and m_enable keeps that result for every later call.
        m_enable = Common.hasInternet();
        if(!m_enable)
        {
            return;
        }

        initAdColony();
        initBanner();
    }

    public void showVideoAd(System.Action callBack)
    {
        if(!m_enable)
        {
            return;
        }

        // If no video is ready, the callback is neither stored nor invoked.
        if(VideoAdAvailable)
        {
            OnVideoFinished += callBack;
            // The achievement counts the attempt before the SDK plays anything.
            AchievementSys.Instance.addValue(AchievementSys.Type.VideoClick, 1);
            AdColony.ShowVideoAd();
        }
    }

    public void showInterstitialAD()
    {
        if(!m_enable || !GameData.m_interstitialVisiable || !m_interstitialAvailable)
        {
            return;
        }

        m_interstitial.Show();
    }

    public void showBannerAD(float seconds)
    {
        StartCoroutine(showBannerADCoroutine(seconds));
    }

    public void showBannerAD()
    {
        // Set before the checks so a banner that finishes loading later is still shown.
        m_bannerShowing = true;
        if(!m_enable || !GameData.m_bannerVisiable || !m_bannerAvailable)
        {
            return;
        }
        m_bannerView.Show();
    }

    public void hideBannerAD()
    {
        m_bannerShowing = false;
        if(!m_enable || !GameData.m_bannerVisiable || !m_bannerAvailable)
        {
            return;
        }

        m_bannerView.Hide();
    }

    /// <summary>
    /// Shows the banner, waits the given seconds, then hides it; any show or hide request made
    /// during the wait is overridden when it ends.
    /// </summary>
    IEnumerator showBannerADCoroutine(float seconds)
    {
        showBannerAD();
        yield return new WaitForSeconds(seconds);
        hideBannerAD();
    }

    void initAdColony()
    {
        if(!GameData.m_adColonyVisiable)
        {
            return;
        }
        // Dictionary.Add throws on a duplicate key, so the two zone ids must differ and this
        // method can run only once.
        m_videoAdAvailable.Add(AdColonyZoneID, 0);
        m_videoAdAvailable.Add(AdColonyZone2ID, 0);

        AdColony.OnVideoFinished = onVideoFinished;
        AdColony.OnAdAvailabilityChange = onAdAvailabilityChange;
        AdColony.Configure(AdColonyAppVersion, AdColonyAppID, AdColonyZoneID, AdColonyZone2ID);
    }

    void onVideoFinished(bool ad_shown)
    {
        if(OnVideoFinished != null)
        {
            OnVideoFinished();
            OnVideoFinished = null;
        }
        // The cooldown restarts whether or not ad_shown is true.
        m_videoDelayTimer= m_videoDelayTimeMax;
    }

    void onAdAvailabilityChange(bool available, string zone_id)
    {
        // Reports for zones not registered in initAdColony are ignored.
        if(m_videoAdAvailable.ContainsKey(zone_id))
        {
            m_videoAdAvailable[zone_id] = available ? 1 : 0;
        }
    }

    void initBanner()
    {
        if(!GameData.m_bannerVisiable)
        {
            return;
        }
        m_bannerView = new BannerView(adUnitBannerId, AdSize.Banner, AdPosition.TopRight);

        // Called when an ad request has successfully loaded.
        m_bannerView.AdLoaded += HandleAdLoaded;
        // Called when an ad request failed to load.
        m_bannerView.AdFailedToLoad += HandleAdFailedToLoad;
        // Called when an ad is clicked.
        m_bannerView.AdOpened += HandleAdOpened;
        // Called when the user is about to return to the app after an ad click.
        m_bannerView.AdClosing += HandleAdClosing;
        // Called when the user returned from the app after an ad click.
        m_bannerView.AdClosed += HandleAdClosed;
        // Called when the ad click caused the user to leave the application.
        m_bannerView.AdLeftApplication += HandleAdLeftApplication;

        // Load a banner ad.
        m_bannerView.LoadAd(createAdRequest());
    }

    /// <summary>
    /// Any previous interstitial is destroyed before its replacement is created, and
    /// showInterstitialAD stays blocked until HandleInterstitialLoaded sets the flag.
    /// </summary>
    void initInterstitial()
    {
        if(!GameData.m_interstitialVisiable)
        {
            return;
        }
        // Create an interstitial, releasing the one it replaces.
        if (m_interstitial != null)
        {
            m_interstitial.Destroy();
        }
        m_interstitial = new InterstitialAd(adUnitInterstitialId);

        // Register for ad events.
        m_interstitial.AdLoaded += HandleInterstitialLoaded;
        m_interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
        m_interstitial.AdOpened += HandleInterstitialOpened;
        m_interstitial.AdClosing += HandleInterstitialClosing;
        m_interstitial.AdClosed += HandleInterstitialClosed;
        m_interstitial.AdLeftApplication += HandleInterstitialLeftApplication;

        // Load an interstitial ad.
        m_interstitial.LoadAd(createAdRequest());
    }

    /// <summary>
    /// Every banner and interstitial request is built here with the same targeting and test-device
    /// settings.
    /// </summary>
    AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
                .AddTestDevice("SIMULATOR")
                .AddKeyword("game")
                .SetGender(Gender.Male)
                .SetBirthday(new System.DateTime(1985, 1, 1))
                .TagForChildDirectedTreatment(false)
                .AddExtra("color_bg", "9B30FF")
                .Build();
    }

    #region Banner callback handlers

    /// <summary>
    /// Replays a show request made before loading finished, then starts the first interstitial load
    /// if none is ready.
    /// </summary>
    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
        m_bannerAvailable = true;
        if(m_bannerShowing)
        {
            showBannerAD();
        }
        if(!m_interstitialAvailable)
        {
            initInterstitial();
        }
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed banner still starts the interstitial load.
        if (!m_interstitialAvailable)
        {
            initInterstitial();
        }
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
    }

    void HandleAdClosing(object sender, System.EventArgs args)
    {
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
    }

    public void HandleAdLeftApplication(object sender, System.EventArgs args)
    {
    }
    #endregion

    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        // Only this handler enables showInterstitialAD; a failed load leaves the flag false.
        m_interstitialAvailable = true;
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {
    }

    void HandleInterstitialClosing(object sender, System.EventArgs args)
    {
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        // The shown interstitial is used up until its replacement loads.
        m_interstitialAvailable = false;
        initInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
    {
    }
    #endregion
}

// Stand-in for the ad banner manager (global RGKBannerManager), an ad service that can't be had
// here. Keeps whether banners are enabled, ready and showing; no ad is fetched or shown.
public class RGKBannerManager
{
    private static RGKBannerManager s_Instance;

    public static RGKBannerManager Instance
    {
        get
        {
            if (s_Instance == null) s_Instance = new RGKBannerManager();
            return s_Instance;
        }
    }

    private bool m_EnableBanners = true;
    private bool m_EnableIntBanners = true;

    public bool IsReady { get; private set; }
    public bool BannerShowing { get; private set; }
    public bool InterstitialShowing { get; private set; }

    public bool EnableBanners
    {
        get { return m_EnableBanners; }
        set
        {
            m_EnableBanners = value;
            if (!value) BannerShowing = false;
        }
    }

    public bool EnableIntBanners
    {
        get { return m_EnableIntBanners; }
        set
        {
            m_EnableIntBanners = value;
            if (!value) InterstitialShowing = false;
        }
    }

    public void Ready()
    {
        IsReady = true;
        BannerShowing = m_EnableBanners;
    }

    public void HideAllBanners()
    {
        BannerShowing = false;
        InterstitialShowing = false;
    }

    public void ShowInterstitialBanner()
    {
        if (!m_EnableIntBanners || !IsReady) return;
        InterstitialShowing = true;
    }
}

/*
 * Decides when to load and show a single AdMob interstitial, as a singleton that survives scene
 * loads. On its first Awake it bumps a launch counter in PlayerPrefs and fetches an XML config in
 * a coroutine. If that download and parse succeed, it overwrites mode, start threshold, frequency
 * and flags with the entries for this platform and session; otherwise the field defaults stand.
 * LoadAdIfNeeded requests an interstitial and DisplayAdsIfNeeded shows at most one per call, both
 * gated by the same start/frequency rule. AreAdsRemoved can block both steps through a stored
 * purchase flag or a disabled config.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public const string androidAdMobID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    public const string iosAdMobID = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";

    /// <summary>
    /// Picks how startThreshold and frequency are read: TimeBased treats them as seconds since
    /// startup and seconds between ads, GameBased as counts of DisplayAdsIfNeeded calls.
    /// </summary>
    public enum AdsMode
    {
        TimeBased,
        GameBased,
    };

    public enum AdsDisplayMode
    {
        OnRestart,
        OnEndScreen,
    };

    public InterstitialAd interstitialAd;

    /// <summary>
    /// Launch index read before it is incremented, so the first launch is session 0; it selects
    /// per-session start and frequency entries and gates forceCrossPromotion.
    /// </summary>
    protected int currentSession;
    protected AdsMode mode = AdsMode.GameBased;
    protected AdsDisplayMode displayMode;
    /// <summary>
    /// True from Show until the ad's OnAdClosed handler runs; exposed through
    /// IsInterstitialDisplayed.
    /// </summary>
    protected bool interstitialDisplayed;
    protected bool active = true;
    /// <summary>
    /// Number of DisplayAdsIfNeeded calls in GameBased mode, incremented after each check so the
    /// first call sees 0.
    /// </summary>
    protected int endOfGameCount;
    /// <summary>
    /// These defaults apply when the config is missing, fails to download, or has no entry at or
    /// below the current session.
    /// </summary>
    protected int frequency = 2;
    protected int startThreshold = 2;
    /// <summary>
    /// Seconds from the class's fixed reference time, taken in Init; TimeBased mode compares the
    /// current time against startTime + startThreshold.
    /// </summary>
    protected double startTime;
    /// <summary>
    /// Uses the same time base; it starts at 0, so the first time-based ad waits only on
    /// startThreshold unless ResetCounter has set it.
    /// </summary>
    protected double lastAdDisplayedTime;
    protected float delayBeforeDisplayingAd;
    protected string platformFilter = "android";
    /// <summary>
    /// Raised just before an ad is shown and cleared half a second later by DisableDelayFlag;
    /// ShouldWaitForAds reports it.
    /// </summary>
    protected bool adsDelayedFlag = false;

    public bool forceCrossPromotion = false;
    public bool popUpDisplayed = false;

    private void Awake()
    {
        // Only the first instance initialises and survives scene loads; later copies destroy their
        // own GameObject, so Init runs only for the instance that becomes the singleton.
        if (!instance)
        {
            Init();
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        currentSession = PlayerPrefs.GetInt("sessionNumber", 0);
        PlayerPrefs.SetInt("sessionNumber", (currentSession + 1));
        PlayerPrefs.Save();

        // Other platforms keep the default filter, so runs in the editor read the android config
        // entries.
        if (Application.platform == RuntimePlatform.Android)
        {
            platformFilter = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platformFilter = "ios";
        }

        // Every time value in this class counts seconds from this one fixed reference, so only
        // their differences matter.
        DateTime unixTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);

        Int32 secondsFromEpoch = (Int32)(DateTime.UtcNow - unixTime).TotalSeconds;

        string configURL = "http://www.game-config.example/dev/turnundead/admob_config.xml";
        // The timestamp query makes each request URL distinct.
        WWW www = new WWW(configURL + "?t=" + secondsFromEpoch);
        // The download finishes asynchronously; until then the field defaults govern every
        // decision.
        StartCoroutine(WaitForXMLFileRequest(www));

        startTime = (DateTime.UtcNow - unixTime).TotalSeconds;
        endOfGameCount = 0;
    }

    private IEnumerator WaitForXMLFileRequest(WWW www)
    {
        yield return www;

        // On any download error the config is ignored and the defaults stay in effect.
        if (string.IsNullOrEmpty(www.error))
        {
            SetAdsParameters(www.text);
        }
    }

    private void SetAdsParameters(string data)
    {
        // Keyed by the session attribute and sorted ascending, so the pass at the end can keep the
        // last key not above currentSession.
        System.Collections.Generic.SortedDictionary<int, int> frequencies = new System.Collections.Generic.SortedDictionary<int, int>();
        System.Collections.Generic.SortedDictionary<int, int> starts = new System.Collections.Generic.SortedDictionary<int, int>();

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the config are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(data);

        XmlNodeList nodeList = xmlDoc.GetElementsByTagName("ads");
        XmlNode adsNode = null;
        if (nodeList.Count > 0)
        {
            adsNode = nodeList.Item(0);
        }

        foreach (XmlNode node in adsNode.ChildNodes)
        {
            // A config node with no platform attribute applies to every platform, and one naming
            // another platform is skipped. Scalar settings from later matching nodes overwrite
            // earlier ones, while start and frequency entries accumulate across nodes.
            if (node.Name == "config")
            {
                if (node.Attributes.GetNamedItem("platform") != null)
                {
                    if (node.Attributes.GetNamedItem("platform").Value != platformFilter)
                    {
                        continue;
                    }
                }

                int session = 0;

                foreach (XmlNode configNode in node.ChildNodes)
                {
                    switch (configNode.Name)
                    {
                        case "mode":
                            // Any text other than "time" selects GameBased.
                            mode = (configNode.InnerText == "time") ? AdsMode.TimeBased : AdsMode.GameBased;
                            break;
                        case "display":
                            displayMode = (configNode.InnerText == "onRestart") ? AdsDisplayMode.OnRestart : AdsDisplayMode.OnEndScreen;
                            if (configNode.Attributes.GetNamedItem("delay") != null)
                            {
                                // Invariant culture makes "1.5" parse the same way whatever the
                                // device locale.
                                delayBeforeDisplayingAd = float.Parse(configNode.Attributes.GetNamedItem("delay").Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "enabled":
                            active = (configNode.InnerText == "true");
                            break;
                        case "forceCrossPromotion":
                            // Never enabled on a first launch, since currentSession is 0 there.
                            forceCrossPromotion = (configNode.InnerText == "true") && (currentSession > 0);
                            break;
                        case "useAppleAds":
                            Debug.Log("admob_config requested Apple Ads, those aren't a thing anymore.");
                            break;
                        case "start":
                            // An entry without a session attribute is keyed as session 0, the
                            // baseline for all launches; Add throws ArgumentException if two
                            // matching entries share a session key.
                            session = 0;
                            if (configNode.Attributes.GetNamedItem("session") != null)
                            {
                                session = int.Parse(configNode.Attributes.GetNamedItem("session").Value);
                            }

                            starts.Add(session, int.Parse(configNode.InnerText));
                            break;
                        case "frequency":
                            session = 0;

                            if (configNode.Attributes.GetNamedItem("session") != null)
                            {
                                session = int.Parse(configNode.Attributes.GetNamedItem("session").Value);
                            }

                            frequencies.Add(session, int.Parse(configNode.InnerText));
                            break;
                    }
                }
            }
        }

        // Ascending iteration leaves the value of the highest key not above currentSession.
        // Example: frequency entries {0:3, 5:2} give 3 on session 3 and 2 on session 7; with only
        // {5:2}, session 3 keeps the default 2.
        foreach (KeyValuePair<int, int> pair in frequencies)
        {
            if (pair.Key <= currentSession)
            {
                frequency = pair.Value;
            }
        }

        foreach (KeyValuePair<int, int> pair in starts)
        {
            if (pair.Key <= currentSession)
            {
                startThreshold = pair.Value;
            }
        }
    }

    void ShowAd()
    {
        // Shows only an ad that has finished loading; otherwise it just logs which case failed.
        if (interstitialAd != null && interstitialAd.IsLoaded())
        {
            Debug.Log("showing ad!");
            interstitialDisplayed = true;
            interstitialAd.OnAdOpening += (sender, args) => { };
            interstitialAd.OnAdClosed += (sender, args) =>
            {
                interstitialDisplayed = false;
            };
            interstitialAd.Show();
        }
        else
        {
            if (interstitialAd == null)
            {
                Debug.Log("ad is null");
            }
            else
            {
                Debug.Log("ad not loaded can't display!");
            }
        }

        // Runs whether or not an ad was shown, so the caller's adsDelayedFlag is cleared half a
        // second later; Invoke looks the method up by name.
        Invoke("DisableDelayFlag", 0.5f);
    }

    void DisableDelayFlag()
    {
        adsDelayedFlag = false;
    }

    bool ShouldWaitForAds()
    {
        return adsDelayedFlag;
    }

    int GetCurrentSession()
    {
        return currentSession;
    }

    public bool IsInterstitialDisplayed
    {
        get { return interstitialDisplayed; }
    }

    bool ShouldLoadAd()
    {
        if (AreAdsRemoved())
        {
            return false;
        }

        // Time-based mode requests an ad on every call and leaves the timing to
        // DisplayAdsIfNeeded. Game-based mode requests one only when endOfGameCount matches the
        // same start/frequency rule that DisplayAdsIfNeeded uses for showing.
        if (mode == AdsMode.TimeBased)
        {
            return true;
        }
        else if (mode == AdsMode.GameBased && endOfGameCount >= startThreshold && ((endOfGameCount - startThreshold) % frequency == 0))
        {
            return true;
        }

        return false;
    }

    private void LoadInterstitialRequest(string id)
    {
        // Any previous interstitial is destroyed before it is replaced, whether or not it was
        // shown.
        if (interstitialAd != null)
        {
            interstitialAd.Destroy();
        }
        interstitialAd = new InterstitialAd(id);

        AdRequest request = new AdRequest.Builder().Build();

        // Loading is asynchronous, so IsLoaded stays false until the SDK reports completion.
        interstitialAd.LoadAd(request);

        Debug.Log("trying to load ad");
    }

    bool IsInterstitialAdLoaded()
    {
        return interstitialAd != null && interstitialAd.IsLoaded();
    }

    public void LoadAdIfNeeded()
    {
        if (ShouldLoadAd())
        {
            string id = string.Empty;
            // Platforms other than Android and iOS return without requesting an ad.
            if (Application.platform == RuntimePlatform.Android)
            {
                id = androidAdMobID;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                id = iosAdMobID;
            }
            else
            {
                return;
            }
            LoadInterstitialRequest(id);
        }
    }

    public void DisplayAdsIfNeeded()
    {
        if (AreAdsRemoved())
        {
            return;
        }

        // Example: with startTime 1000, startThreshold 30 and frequency 60, no ad shows before
        // second 1030; after one shown at 1100, the next needs a time above 1160.
        if (mode == AdsMode.TimeBased)
        {
            DateTime unixTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            int secondsFromEpoch = (int)(DateTime.UtcNow - unixTime).TotalSeconds;

            if (secondsFromEpoch >= startTime + startThreshold && secondsFromEpoch > (lastAdDisplayedTime + frequency))
            {
                // If the ad has not finished loading, nothing is shown and lastAdDisplayedTime is
                // not advanced, so the next call retries.
                if (IsInterstitialAdLoaded())
                {
                    adsDelayedFlag = true;
                    ShowAd();
                    lastAdDisplayedTime = secondsFromEpoch;
                }
            }
        }
        else if (mode == AdsMode.GameBased)
        {
            // Example with startThreshold 2 and frequency 2: calls see counts 0, 1, 2, 3, 4, so
            // ads show on the third, fifth and seventh calls (counts 2, 4, 6), provided one is
            // loaded.
            if (endOfGameCount >= startThreshold && ((endOfGameCount - startThreshold) % frequency == 0))
            {
                if (IsInterstitialAdLoaded())
                {
                    adsDelayedFlag = true;
                    ShowAd();
                }
            }

            // Incremented even when no ad was loaded, so a missed slot is not retried until the
            // next matching count.
            endOfGameCount++;
        }
        else
        {
            adsDelayedFlag = false;
        }
    }

    public bool AreAdsRemoved()
    {
        // Ads count as removed when the stored AdsRemoved value is exactly "true", or when the
        // config's enabled text was anything other than "true".
        string adsRemoved = PlayerPrefs.GetString("AdsRemoved");
        if (adsRemoved == "true" || !active)
        {
            return true;
        }

        return false;
    }

    public void ResetCounter()
    {
        // Restarts the game-based count and the time-based spacing, so the next time-based ad must
        // wait frequency seconds from now.
        endOfGameCount = 0;
        DateTime unixTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        lastAdDisplayedTime = (int)(DateTime.UtcNow - unixTime).TotalSeconds;
    }

    /// <summary>
    /// Set by the first Awake; null until then.
    /// </summary>
    public static AdsManager instance;
}

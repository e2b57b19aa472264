/*
 * Serves each config through ConfigServer before Play.start, ends games on one replayed level and
 * searches the log to see after which games the interstitial appeared, and checks the promotion
 * popup through its image under the app's canvas. A key left unserved makes its download fail,
 * which is how the defaults are reached. adsShownAt loads the level only on its first call for a
 * Play, and numbers the games from 1 on every call. A new Play started with the same prefsFolder
 * continues the stored state as a later session; the session overrides and the popup's rotation
 * depend on this.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ads issue's jobs through the real AdsManager and CrossPromotion, their configs served by
/// ConfigServer: the interstitial's schedule at level ends, the promotion popup over the main menu,
/// and the defaults when the downloads fail.
/// </summary>
public class AdsTests
{
    private const string ADS_CONFIG = "admob_config";
    private const string PROMO_CONFIG = "crosspromotion";
    /// <summary>
    /// Matched with Contains against each log line, so any line holding this text counts as one
    /// shown ad.
    /// </summary>
    private const string AD_SHOWN = "ads: interstitial shown";

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one; ConfigServer is
    /// used statically, and configs served by an earlier test would otherwise still answer.
    /// </summary>
    public AdsTests()
    {
        ConfigServer.clear();
    }

    /// <summary>
    /// The head of a PNG: signature and IHDR with its size, all the stand-in texture reads.
    /// </summary>
    private static void serveImage(string p_key, int p_width, int p_height)
    {
        // Each size goes only into the lowest byte of its four-byte big-endian field, with the
        // three bytes before it zero, so only widths and heights up to 255 come through: 300 would
        // be cast to 44.
        byte[] l_png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
            0, 0, 0, (byte)p_width, 0, 0, 0, (byte)p_height };
        ConfigServer.serve(p_key, l_png);
    }

    /// <summary>
    /// Ends p_games more games, the same level replayed, and gives the numbers of those an
    /// interstitial followed.
    /// </summary>
    private static List<int> adsShownAt(Play p_play, int p_games)
    {
        // The level is loaded only when no game is running yet; later calls for the same Play go
        // on with the game already running, and the numbers they return start again at 1.
        if (p_play.app.gameController == null)
        {
            p_play.useLevels(ScreenTests.EXIT_LEVEL, ScreenTests.EXIT_LEVEL);
            p_play.playLevel();
        }
        List<int> l_shown = new List<int>();
        for (int l_game = 1; l_game <= p_games; l_game++)
        {
            // Only log lines added from here on are searched, so an ad from an earlier game is not
            // counted again.
            int l_logged = p_play.log.Count;
            p_play.swipe(Vector2.right);
            // An ad counts for this game only if it is logged within these 120 frames, so any
            // display delay has to run out inside them.
            p_play.frames(120);
            if (p_play.log.Skip(l_logged).Any(x => x.Contains(AD_SHOWN)))
            {
                l_shown.Add(l_game);
            }
            // Replaying returns to the same level for the next game; the 150 frames give the
            // replay time to settle before the next swipe.
            p_play.click("ReplayButton");
            p_play.frames(150);
        }
        return l_shown;
    }

    private static Image promoImage(Play p_play)
    {
        // Find goes by names and also passes through inactive nodes, so this works while the popup
        // is hidden; a renamed node makes Find return null and the GetComponent call then throws.
        return p_play.app.transform.Find("Canvas/PromoPopup/PromoImage").GetComponent<Image>();
    }

    [Fact]
    public void gameModeShowsTheInterstitialAtTheConfiguredEndedGameCountsOfEachSession()
    {
        // Without a platform the Play is not iPhone, so the ios block leaves ads on. The first
        // session uses start 1 and frequency 2, giving games 2 and 4 of five. The restart with the
        // same prefs takes the session="1" values, start 0 and frequency 3, giving games 1 and 4,
        // and only then is forceCrossPromotion reported as true.
        ConfigServer.serve(ADS_CONFIG, @"<ads><config><mode>game</mode><display delay=""0"">onEndScreen</display><enabled>true</enabled>
            <forceCrossPromotion>true</forceCrossPromotion><start>1</start><frequency>2</frequency>
            <start session=""1"">0</start><frequency session=""1"">3</frequency></config>
            <config platform=""ios""><enabled>false</enabled></config></ads>");

        using Play l_play = Play.start();
        Assert.False(AdsManager.instance.forceCrossPromotion);
        Assert.Equal(new[] { 2, 4 }, adsShownAt(l_play, 5));

        using Play l_restart = Play.start(p_prefsFolder: l_play.prefsFolder);
        Assert.True(AdsManager.instance.forceCrossPromotion);
        Assert.Equal(new[] { 1, 4 }, adsShownAt(l_restart, 5));
    }

    [Fact]
    public void aFractionalDisplayDelayReadsTheSameUnderADecimalCommaLocale()
    {
        ConfigServer.serve(ADS_CONFIG, @"<ads><config><mode>game</mode><display delay=""0.5"">onEndScreen</display><start>0</start><frequency>1</frequency></config></ads>");
        // CurrentCulture belongs to the current thread, and fr-FR writes a decimal comma, so a
        // delay read with the current culture would not come out as 0.5; finally puts the old
        // culture back even when an assertion throws.
        System.Globalization.CultureInfo l_culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
        try
        {
            using Play l_play = Play.start();
            // Start 0 and frequency 1 put an ad after every game, so both games must show one once
            // the 0.5 delay has run out.
            Assert.Equal(new[] { 1, 2 }, adsShownAt(l_play, 2));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = l_culture;
        }
    }

    [Fact]
    public void adsStayOffOncePurchasedOrWhereThePlatformsConfigDisablesThem()
    {
        ConfigServer.serve(ADS_CONFIG, @"<ads><config><mode>game</mode><start>0</start><frequency>1</frequency></config>
            <config platform=""ios""><enabled>false</enabled></config></ads>");

        using Play l_android = Play.start();
        Assert.Equal(new[] { 1, 2 }, adsShownAt(l_android, 2));
        // This is set in the running session with no restart, and the next two games already show
        // no ad.
        PlayerPrefs.SetString("AdsRemoved", "true");
        Assert.Empty(adsShownAt(l_android, 2));

        using Play l_ios = Play.start(RuntimePlatform.IPhonePlayer);
        Assert.Empty(adsShownAt(l_ios, 2));
    }

    [Fact]
    public void timeModeShowsAnAdThenWaitsItsFrequencyInSeconds()
    {
        // Seconds are compared truncated, so a start of -1 lets the first ended game show one; the
        // next may not come for a day.
        ConfigServer.serve(ADS_CONFIG, "<ads><config><mode>time</mode><start>-1</start><frequency>86400</frequency></config></ads>");

        using Play l_play = Play.start();
        Assert.Equal(new[] { 1 }, adsShownAt(l_play, 3));
    }

    [Fact]
    public void failedDownloadsKeepTheDefaultsAndTheMenuStartsWithoutAPopup()
    {
        using Play l_play = Play.start();
        // Nothing is served, so both downloads fail. The promotion logs a 404, the menu music
        // starts because no popup holds it back, and the interstitial falls back to defaults that
        // put it after games 3 and 5.
        Assert.True(l_play.logged("Cross-promotion Error 404"));
        Assert.True(l_play.logged(AudioManager.MENU_MUSIC));
        // Both parts must be false: the image is not shown, and a click on it lands nowhere.
        Assert.False(promoImage(l_play).enabled || Engine.Click("PromoImage"));
        Assert.Equal(new[] { 3, 5 }, adsShownAt(l_play, 5));
    }

    [Fact]
    public void promotionPopupShowsTheDueSlotOverTheMainMenuAndItsButtonsWork()
    {
        // The package name is built from CrossPromotion's private gameIdentifier, read by
        // reflection from a fresh instance, so the middle slot promotes this very game.
        string l_ownPackage = "com.ralnozo." + typeof(CrossPromotion).GetField("gameIdentifier", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new CrossPromotion());
        // With start 0 and frequency 2, the popup opens in the first session, skips the second and
        // opens again in the third, each time with the next slot. The slot for this game is
        // dropped, so the third session shows slot two.
        ConfigServer.serve(PROMO_CONFIG, @"<root><crossPromotion frequency=""2"" start=""0"" reset=""24""/>
            <slot image=""http://img.example/one.png"" url=""http://games.example/one"" packageName=""com.other.one""/>
            <slot image=""http://img.example/self.png"" url=""http://games.example/self"" packageName=""" + l_ownPackage + @"""/>
            <slot image=""http://img.example/two.png"" url=""http://games.example/two"" urlScheme=""two://"" packageName=""com.other.two""/></root>");
        // Only the other two slots' images are served; self.png must never be asked for, as the
        // last assertion checks.
        serveImage("one.png", 30, 20);
        serveImage("two.png", 40, 10);

        using Play l_first = Play.start();
        Assert.Equal(new[] { "com.other.one", "com.other.two" }, CrossPromotion.instance.units.Select(x => x.packageName));
        // A width of 30 identifies slot one's image, and 40 slot two's.
        Assert.Equal(30, promoImage(l_first).sprite.texture.width);
        // While the popup is fully shown, the menu music waits and the Play button under it takes
        // no click.
        Assert.Equal(1f, l_first.app.viewController.promoPopup.alpha);
        Assert.False(l_first.logged(AudioManager.MENU_MUSIC));
        Assert.False(Engine.Click("PlayButton"));
        // Closing the popup and waiting 30 frames starts the music and leaves the image hidden and
        // unclickable.
        l_first.click("PromoCloseButton");
        l_first.frames(30);
        Assert.True(l_first.logged(AudioManager.MENU_MUSIC));
        Assert.False(promoImage(l_first).enabled || Engine.Click("PromoImage"));
        l_first.click("PlayButton");

        using Play l_second = Play.start(p_prefsFolder: l_first.prefsFolder);
        Assert.False(promoImage(l_second).enabled);
        Assert.True(l_second.logged(AudioManager.MENU_MUSIC));

        using Play l_third = Play.start(p_prefsFolder: l_first.prefsFolder);
        Assert.Equal(40, promoImage(l_third).sprite.texture.width);
        Assert.False(l_third.logged(AudioManager.MENU_MUSIC));
        // A click on the image opens the slot's url, not its urlScheme, and the music starts as
        // the popup goes.
        l_third.click("PromoImage");
        Assert.Equal(new[] { "http://games.example/two" }, Application.openedUrls);
        Assert.True(l_third.logged(AudioManager.MENU_MUSIC));
        Assert.DoesNotContain(ConfigServer.requests, x => x.Contains("self.png"));
    }

    [Fact]
    public void removingTheAdsHidesAnOpenPromotionAtOnce()
    {
        // With only start 0 given, the popup opens in the first session.
        ConfigServer.serve(PROMO_CONFIG, @"<root><crossPromotion start=""0""/>
            <slot image=""http://img.example/one.png"" url=""http://games.example/one""/></root>");
        serveImage("one.png", 30, 20);

        using Play l_play = Play.start();
        Assert.True(promoImage(l_play).enabled);
        // Removing the ads while the popup is open closes it within one frame, with no restart.
        PlayerPrefs.SetString("AdsRemoved", "true");
        l_play.frames(1);
        Assert.False(promoImage(l_play).enabled || CrossPromotion.instance.crossPromotionCurrentlyDisplayed);
        Assert.True(l_play.logged(AudioManager.MENU_MUSIC));
    }
}

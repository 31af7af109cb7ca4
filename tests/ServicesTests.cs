/*
 * Checks the language CSV parser and the mobile ads wrapper when no ad network can fill a request.
 * The CSV test pins which rows survive parsing. The ads test expects both show calls to answer at
 * once through their callbacks rather than leave them pending.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The game's services: the language file parser and ads (the jobs' own paths are in tests/Jobs/ServicesJobTests.cs).</summary>
public class ServicesTests
{
    [Fact]
    public void TinyLoc_parse_skips_bad_lines_keeps_first_duplicate_and_unescapes_new_lines()
    {
        // Rows are the header, a valid row with an escaped break, a three-field row, a repeat of
        // "a", a blank line and a valid "c" row.
        string csv = string.Join(System.Environment.NewLine,
            "token;value", "a;one\\ntwo", "b;x;y", "a;again", "", "c;three");
        Dictionary<string, string> map = TinyLoc.ParseSingleCSV(csv, eTinyLocLanguage.English);

        // Two entries means only "a" and "c" are kept: the header, "b;x;y", "a;again" and the
        // blank line add nothing.
        Assert.Equal(2, map.Count);
        // The C# literal "\\n" puts a backslash and an n into the CSV, and the parser must turn
        // them into a real line break.
        Assert.Equal("one\ntwo", map["a"]);
        Assert.Equal("three", map["c"]);
    }

    [Fact]
    public void A_reward_video_is_not_filled_and_reports_not_watched()
    {
        EngineLoop.ResetScene();
        var ads = new MobileAds();
        ads.Init(eTinyPlatform.Google);
        var networks = new List<eAdNetwork> { eAdNetwork.Unity, eAdNetwork.AdMob };
        ads.SetNetworks(networks, networks);
        // One engine tick lets the networks set above finish their start-up before readiness is
        // checked.
        EngineLoop.Tick();

        Assert.False(ads.IsVideoReady());
        Assert.False(ads.IsInterstitialReady());
        bool? watched = null;
        ads.ShowVideo(success => watched = success, eAdNetwork.Auto);
        // With no video loaded, the callback must already have run with false, not stayed null.
        Assert.False(watched);

        bool closed = false;
        ads.ShowInterstitial(eAdNetwork.AdMob, () => closed = true);
        // With nothing loaded, the close callback runs during the call, and showingInterstitial
        // stays false.
        Assert.True(closed);
        Assert.False(MobileAds.showingInterstitial);
    }
}

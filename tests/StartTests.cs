/*
 * Checks two things: that a small level text decodes into its fields, layers, connections and
 * paths, and that starting the game plays the intro and reaches the main menu. The first test uses
 * only Level; the second drives Play through its log, views and clicks, and disposes it with
 * using.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The build issue's jobs: a level text decoded through RLE and Json, and the start up to the main
/// menu through the real Application prefab.
/// </summary>
public class StartTests
{
    [Fact]
    public void levelDecodeReadsEveryLayerConnectionAndPathWithYFlipped()
    {
        Level l_level = new Level();
        l_level.decode(@"{ ""level"": { ""name"": ""Small"", ""width"": 3, ""height"": 2, ""turnFrames"": 7 },
            ""layers"": { ""tile"": ""3:TiledWallMC,-,2:LadderMC"", ""entity"": ""4:-,PlayerMC,-"" },
            ""conn"": [ { ""sx"": 0, ""sy"": 0, ""mx"": 2, ""my"": 1 } ],
            ""paths"": [ { ""x"": 1, ""y"": 1, ""pts"": [ { ""x"": 0, ""y"": 0 }, { ""x"": 2, ""y"": 1 } ] } ] }");

        Assert.Equal(("Small", 3, 2, 7), (l_level.name, l_level.width, l_level.height, l_level.turnFrames));
        Assert.Equal(Level.LAYER_NAMES.Length, l_level.level.Count);
        // The count prefixes expand to 3 walls, one "-" and 2 ladders, which fill the 3 by 2 grid
        // in enumeration order.
        Assert.Equal(new[] { "TiledWallMC", "TiledWallMC", "TiledWallMC", "-", "LadderMC", "LadderMC" }, l_level.level[1].Cast<string>());
        // "4:-" puts four blanks first, so PlayerMC is the fifth cell, which is [1,1].
        Assert.Equal("PlayerMC", l_level.level[2][1, 1]);
        // Layer 0 is absent from the text, so every cell stays "-".
        Assert.All(l_level.level[0].Cast<string>(), x => Assert.Equal("-", x));
        // Y becomes height minus y, so sy 0 becomes 2 and my 1 stays 1.
        Assert.Equal((new Vector2(0, 2), new Vector2(2, 1)), (l_level.connections[0].source, l_level.connections[0].target));
        Assert.Equal(new Vector2(1, 1), l_level.paths[0].target);
        Assert.Equal(new[] { new Vector2(0, 2), new Vector2(2, 1) }, l_level.paths[0].points);
    }

    [Fact]
    public void startPlaysTheIntroThenOpensTheMainMenuWithSavedSettings()
    {
        using Play l_play = Play.start();

        Assert.True(l_play.logged("SRDebugger: initialized"));
        Assert.True(l_play.logged("sound: cuboy"));
        // The coffin sound must be logged before the menu music starts.
        Assert.True(l_play.log.FindIndex(x => x.Contains("coffin-open")) < l_play.log.FindIndex(x => x.Contains("menu-music")));
        Assert.NotNull(l_play.view<MainMenuView>());
        Assert.Null(l_play.view<View>().GetComponent<Animator>());
        Assert.True(l_play.logged("title-ambient") && l_play.logged("dracula-title-laugh"));
        l_play.click("SettingsButton");
        // The ": o" filter keeps only the on/off labels.
        Assert.Equal(new[] { "Music: on", "Sound: on" }, Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(x => x.text).Where(x => x.Contains(": o")));
    }
}

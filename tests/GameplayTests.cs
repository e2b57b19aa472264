/*
 * Draws levels as ASCII rows, which level() turns into the run-length JSON the game loads, and
 * play() starts the game on them and hands back the first level's GameController. Row 0 is the top
 * of the drawing: cell() turns a (column, row) pair into world coordinates with y counted up from
 * the bottom, and at() reads the entity of one map layer there. swipes() and the Play helpers feed
 * input one turn at a time, so each assertion sees the board after its turn has settled. The last
 * test plays every shipped level with a stored solution and checks that each Entity subclass
 * appeared along the way.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The gameplay issue's jobs, played through the real app on small levels drawn in ASCII (one
/// letter a cell, see s_legend) and handed to the game as RLE level texts.
/// </summary>
public class GameplayTests
{
    /// <summary>
    /// Each letter belongs to one layer through its prefix, and any letter not listed, such as '.',
    /// is empty on all three layers. The ids after the prefix are passed on as written, marks such
    /// as % and ++ included.
    /// </summary>
    private static readonly Dictionary<char, string> s_legend = new Dictionary<char, string>
    {
        { '#', "tile:TiledWallMC" }, { 'H', "tile:LadderMC" }, { 'E', "tile:ExitMC" },
        { '^', "tile:SpikesMC" }, { 'T', "tile:TrapDoorMC" }, { 's', "tile:TrapDoorSwitchMC" }, { 'J', "tile:HolyWaterJarMC" },
        { 'D', "tile:DoorClosedMC" }, { 'P', "entity:PlayerMC" }, { 'W', "entity:WalkerMC%" },
        { 'w', "entity:WalkerMC" }, { 'k', "entity:CrateMC" }, { 'C', "entity:ChaserMC%" }, { 'b', "entity:FlyerMC" },
        { 'g', "entity:GhostMC" }, { 'v', "entity:BulletBlockMC++" }, { '+', "entity:BonusMC" }, { 'G', "levelControl:PortcullisMC" },
    };

    /// <summary>
    /// A level text from ASCII rows (top row first); p_more adds "conn" / "paths" with (column,
    /// row-from-top) coordinates.
    /// </summary>
    public static string level(string[] p_rows, string p_more = "\"conn\": [], \"paths\": []")
    {
        // One run-length string is made per layer, in the order tile, entity, levelControl.
        List<string> l_layers = new List<string>();
        foreach (string l_layer in new[] { "tile", "entity", "levelControl" })
        {
            // The rows are joined top row first, so a run can cross the end of a row. For example,
            // "#######" followed by "#P...W#" gives the tile layer 8:TiledWallMC,5:-,TiledWallMC.
            List<string> l_cells = string.Concat(p_rows).Select(x => s_legend.TryGetValue(x, out string l_id) && l_id.StartsWith(l_layer + ":") ? l_id.Substring(l_layer.Length + 1) : "-").ToList();
            List<string> l_runs = new List<string>();
            for (int l_i = 0, l_n; l_i < l_cells.Count; l_i += l_n)
            {
                // TakeWhile counts the run that starts at l_i, which is at least 1 because the
                // first cell matches itself, and the loop then jumps past it; a run of one is
                // written as the bare id.
                l_n = l_cells.Skip(l_i).TakeWhile(x => x == l_cells[l_i]).Count();
                l_runs.Add(l_n > 1 ? l_n + ":" + l_cells[l_i] : l_cells[l_i]);
            }
            l_layers.Add(string.Format("\"{0}\": \"{1}\"", l_layer, string.Join(",", l_runs)));
        }
        // The width comes from the first row alone, so every row must have that length; the
        // doubled braces are literal braces in string.Format.
        return string.Format("{{ \"level\": {{ \"name\": \"Test\", \"width\": {0}, \"height\": {1} }}, \"layers\": {{ {2} }}, {3} }}",
            p_rows[0].Length, p_rows.Length, string.Join(", ", l_layers), p_more);
    }

    /// <summary>
    /// The game started on the given levels (the first one loaded and taking input).
    /// </summary>
    internal static Play play(out GameController p_game, params string[] p_levels)
    {
        Play l_play = Play.start();
        l_play.useLevels(p_levels);
        p_game = l_play.playLevel();
        return l_play;
    }

    /// <summary>
    /// The world cell of a map letter: column, and row 0 at y = height.
    /// </summary>
    internal static Vector2 cell(GameController p_game, int p_column, int p_row)
    {
        // Row 0 becomes y = height and the bottom row y = 1, never 0: in a 5-row level, row 3 is y
        // = 2.
        return new Vector2(p_column, p_game.map.level.height - p_row);
    }

    /// <summary>
    /// R, L, U, D swipe that way, T taps; each waits for the turn to end.
    /// </summary>
    internal static void swipes(Play p_play, string p_moves)
    {
        // Any letter other than T, R, L and U, not only D, is taken as a swipe down.
        foreach (char l_move in p_moves)
        {
            if (l_move == 'T')
            {
                p_play.tap();
            }
            else
            {
                p_play.swipe(l_move == 'R' ? Vector2.right : l_move == 'L' ? Vector2.left : l_move == 'U' ? Vector2.up : Vector2.down);
            }
        }
    }

    internal static T at<T>(GameController p_game, int p_layer, int p_column, int p_row) where T : Entity
    {
        // The cast gives null both for an empty cell and for an entity of another type.
        return p_game.map.getEntity(p_layer, cell(p_game, p_column, p_row)) as T;
    }

    [Fact]
    public void loadingPlacesEntitiesByLayerJoinsSwitchesAndGivesPaths()
    {
        using Play l_play = play(out GameController l_game, level(new[] {
            "##########",
            "#g.b..v#G#",
            "#......#.#",
            "#Pss..k#.#",
            "###T######",
            "##########" },
            "\"conn\": [ { \"sx\": 3, \"sy\": 4, \"mx\": 2, \"my\": 3 }, { \"sx\": 8, \"sy\": 1, \"mx\": 3, \"my\": 3 } ], \"paths\": [ " +
            "{ \"x\": 1, \"y\": 1, \"pts\": [ { \"x\": 1, \"y\": 1 }, { \"x\": 1, \"y\": 2 } ] }, { \"x\": 3, \"y\": 1, \"pts\": [ { \"x\": 3, \"y\": 1 }, { \"x\": 5, \"y\": 1 } ] }, " +
            "{ \"x\": 6, \"y\": 1, \"pts\": [ { \"x\": 6, \"y\": 1 }, { \"x\": 6, \"y\": 3 } ] } ]"));

        // In conn, the first entry pairs the trapdoor at (3,4) with the switch at (2,3), and the
        // second pairs the portcullis at (8,1) with the switch at (3,3). The three paths start at
        // the ghost, the flyer and the bullet block.
        Assert.NotNull(at<TiledWall>(l_game, MapController.PHYSICS_LAYER, 0, 0));
        Assert.Equal(l_game.player, at<Player>(l_game, MapController.ENTITY_LAYER, 1, 3));
        Assert.NotNull(at<Crate>(l_game, MapController.ENTITY_LAYER, 6, 3));
        Assert.NotNull(at<Flyer>(l_game, MapController.ENTITY_LAYER, 3, 1));
        Assert.Null(at<Ghost>(l_game, MapController.ENTITY_LAYER, 1, 1));
        Assert.Equal(5, Object.FindObjectsOfType<SpriteRenderer>().Count(x => x.name.StartsWith("PathNode")));
        // the portcullis hangs from its cell down to the floor; switches leave the walls layer
        Assert.All(new[] { 1, 2, 3 }, x => Assert.NotNull(at<Portcullis>(l_game, MapController.PHYSICS_LAYER, 8, x)));
        Assert.Null(l_game.map.getEntity(MapController.PHYSICS_LAYER, cell(l_game, 2, 3)));
        // The camera is centred on the level: x = (0 + 9) / 2 = 4.5 across ten columns, and y = (1
        // + 6) / 2 = 3.5 because the six rows lie at y 1 to 6; z is -10.
        Assert.Equal(new Vector3(4.5f, 3.5f, -10f), l_game.cam.transform.position);

        // The first step puts the hunter on the switch at (2,3). Its trapdoor opens, so the cell
        // (3,3) above it is no longer grounded, and the flyer moves along its path to (4,1).
        l_play.swipe(Vector2.right);
        Assert.False(l_game.map.grounded(cell(l_game, 3, 3)));
        Assert.NotNull(at<Flyer>(l_game, MapController.ENTITY_LAYER, 4, 1));
        Assert.False(l_play.logged("Skull/Shoot"));
        // The second step, onto the other switch, makes (3,3) grounded again, and the shoot sound
        // is logged for the first time.
        l_play.swipe(Vector2.right);
        Assert.True(l_game.map.grounded(cell(l_game, 3, 3)));
        Assert.True(l_play.logged("Skull/Shoot"));
        l_play.tap();
        Assert.Null(at<Portcullis>(l_game, MapController.PHYSICS_LAYER, 8, 3));
        // frames later, each wall still shows the sprite its neighbours gave it
        Assert.Equal(("wall_top", "wall_bottom"), (at<TiledWall>(l_game, MapController.PHYSICS_LAYER, 0, 0).GetComponentInChildren<SpriteRenderer>().sprite.name,
            at<TiledWall>(l_game, MapController.PHYSICS_LAYER, 0, 5).GetComponentInChildren<SpriteRenderer>().sprite.name));
    }

    [Fact]
    public void aSwipeRunsOneTurnBackToIdleAndAClickOnTheHudIsNoMove()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#######", "#P...W#", "#######" }));
        // The press and release are sent by hand rather than with swipe, so the state can be
        // sampled after every frame of the turn.
        Vector2 l_centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        List<GameStateDefinition> l_states = new List<GameStateDefinition>();
        Engine.PointerDown(l_centre);
        Engine.PointerUp(l_centre + Vector2.right * 100f);
        for (int l_i = 0; l_i < Play.INPUT_FRAMES; l_i++)
        {
            l_play.frames(1);
            // On an empty list LastOrDefault gives the default value, so the count test makes sure
            // the first state is always recorded; after that only changes are added.
            if (l_states.LastOrDefault() != l_game.stateController.current || l_states.Count == 0)
            {
                l_states.Add(l_game.stateController.current);
            }
        }

        Assert.Equal(new[] { GameStateDefinition.IDLE, GameStateDefinition.PLAYER_MOVE, GameStateDefinition.ENEMY_MOVE, GameStateDefinition.IDLE }, l_states);
        // The hunter moved one cell, and the walker came one cell toward him from (5,1).
        Assert.Equal(cell(l_game, 2, 1), l_game.player.position);
        Assert.Equal((Vector3)cell(l_game, 2, 1), l_game.player.transform.position);
        Assert.NotNull(at<Walker>(l_game, MapController.ENTITY_LAYER, 4, 1));

        // the click's press and release must not reach the field as a tap: no stake, no undo point
        l_play.click("UndoButton");
        Assert.Equal(cell(l_game, 1, 1), l_game.player.position);
        Assert.Equal(0, l_game.map.getUndoCount());
        Assert.Empty(l_game.map.playerEntities.OfType<Missile>());
        Assert.Equal(GameStateDefinition.IDLE, l_game.stateController.current);
    }

    [Fact]
    public void theHunterWalksClimbsALadderAndFallsOffItsTop()
    {
        using Play l_play = play(out GameController l_game, level(new[] {
            "#######",
            "#....##",
            "#..H..#",
            "#P.H..#",
            "#######" }));

        // Two steps from (1,3) reach the ladder at (3,3), and U climbs to (3,2). The next U leaves
        // the ladder's top for (3,1), where the step right has no floor, so he falls to (4,3)
        // within the same turn.
        swipes(l_play, "RRU");
        Assert.Equal(cell(l_game, 3, 2), l_game.player.position);
        swipes(l_play, "U");
        Assert.Equal(cell(l_game, 3, 1), l_game.player.position);
        swipes(l_play, "R");
        Assert.Equal(cell(l_game, 4, 3), l_game.player.position);
        Assert.Equal(GameStateDefinition.IDLE, l_game.stateController.current);
    }

    [Fact]
    public void aStakeKillsAWalkerWhileTheNextTurnIsSpentReloading()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#########", "#P....W.#", "#########" }));

        l_play.tap();
        // one tap, two turns: the walker came two cells closer, the stake flew two
        Assert.Equal(cell(l_game, 1, 1), l_game.player.position);
        Assert.NotNull(at<Walker>(l_game, MapController.ENTITY_LAYER, 4, 1));
        Assert.NotNull(at<Missile>(l_game, MapController.PLAYER_MISSILE_LAYER, 3, 1));
        Assert.False(l_game.player.reloading);
        // The next swipe completes the kill: the count reaches 1, and no Walker is left active.
        l_play.swipe(Vector2.right);
        Assert.Equal(1, l_game.vampireKillCount);
        Assert.DoesNotContain(Object.FindObjectsOfType<Walker>(), x => x.active);
    }

    [Fact]
    public void aStakePinnedInAWallIsClimbed()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#####", "#...#", "#..##", "#P#.#", "#####" }));

        // The hunter stands in a one-cell pit with a wall to his right, and the stake is stored in
        // his own cell on the physics layer.
        l_play.tap();
        Assert.NotNull(at<Missile>(l_game, MapController.PHYSICS_LAYER, 1, 3));
        // a jump alone lifts him one cell; the stake holds him for a second
        swipes(l_play, "UU");
        Assert.Equal(cell(l_game, 1, 1), l_game.player.position);
    }

    [Fact]
    public void theHunterPushesACrateUntilAWallStopsIt()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "######", "#Pk..#", "######" }));

        // After two swipes the crate is at (4,1) against the wall, so the third push moves neither
        // of them and the hunter stays at (3,1).
        swipes(l_play, "RRR");
        Assert.Equal(cell(l_game, 3, 1), l_game.player.position);
        Assert.NotNull(at<Crate>(l_game, MapController.ENTITY_LAYER, 4, 1));
    }

    [Fact]
    public void aDoorOpensWhenPushedAndClosesWhenPushedFromItsOpenSide()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#######", "#..D..#", "#P....#", "#######" }));

        // Door/Open and Door/Close are looked for anywhere in the log, so each check covers
        // everything logged so far.
        swipes(l_play, "RR");
        Assert.True(l_play.logged("Door/Open"));
        Assert.Equal(cell(l_game, 3, 2), l_game.player.position);
        // Walking right past the door and back does not close it; only the step left out of the
        // door's column does, and he ends at (2,2).
        swipes(l_play, "RL");
        Assert.False(l_play.logged("Door/Close"));
        swipes(l_play, "L");
        Assert.True(l_play.logged("Door/Close"));
        Assert.Equal(cell(l_game, 2, 2), l_game.player.position);
    }

    [Fact]
    public void aDeathInMidAirDivesWithTheUndoPromptOpenAndUndoBringsTheHunterBack()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#####", "#P..#", "##..#", "#...#", "#.g.#", "#####" },
            "\"conn\": [], \"paths\": [ { \"x\": 2, \"y\": 4, \"pts\": [ { \"x\": 2, \"y\": 4 }, { \"x\": 2, \"y\": 1 } ] } ]"));
        // Prompt is looked up under the GameHud view's transform, and Find reaches it while it is
        // inactive.
        GameObject l_prompt = l_play.view<GameHud>().transform.Find("Prompt").gameObject;

        // he steps off the ledge, the rising ghost meets him on his way down and he dives on dead
        l_play.swipe(Vector2.right);
        Assert.Equal(GameStateDefinition.DEATH, l_game.stateController.current);
        Assert.Equal(cell(l_game, 2, 4), l_game.player.position);
        Assert.True(l_prompt.activeSelf);
        // Undo is taken from the DEATH state itself, with no other input first.
        l_play.click("UndoButton");
        Assert.Equal(GameStateDefinition.IDLE, l_game.stateController.current);
        Assert.True(l_game.player.active);
        Assert.False(l_prompt.activeSelf);
        Assert.Equal(cell(l_game, 1, 1), l_game.player.position);
    }

    [Fact]
    public void undoFromTheHudTakesBackMovesKillsAndTheCross()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#########", "#P+....W#", "#########" }));

        // R takes the cross at (2,1), T throws the stake that kills the walker, and the last R is
        // one more step.
        swipes(l_play, "RTR");
        Assert.Equal((1, true), (l_game.vampireKillCount, l_game.crossCollected));
        for (int l_i = 0; l_i < 4; l_i++)
        {
            l_play.click("UndoButton");
        }

        Assert.Equal(cell(l_game, 1, 1), l_game.player.position);
        Assert.NotNull(at<Walker>(l_game, MapController.ENTITY_LAYER, 7, 1));
        Assert.Equal((0, false), (l_game.vampireKillCount, l_game.crossCollected));
        Assert.Equal(3, l_play.app.playerData.undoCount);
        // each undo's ghost fades out, the cloud itself stays
        Assert.Equal(1f, Object.FindObjectOfType<Cloud>().GetComponent<SpriteRenderer>().material.color.a);
        // Swiping right picks the cross up again, so undo had put it back on the board.
        l_play.swipe(Vector2.right);
        Assert.True(l_game.crossCollected);
    }

    [Fact]
    public void holyWaterDefeatsTheChaserReportsTheAchievementAndCompletesTheLevel()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#########", "##J#s####", "#...P..C#", "#########" },
            "\"conn\": [ { \"sx\": 2, \"sy\": 1, \"mx\": 4, \"my\": 1 } ], \"paths\": []"));

        // Conn ties the jar at (2,1) to the switch at (4,1), just above the hunter's start. Four
        // moves leave nothing reported, and the fifth defeats the chaser.
        swipes(l_play, "UDLL");
        Assert.Empty(Social.reportedAchievements);
        swipes(l_play, "L");
        // An exact one-element list shows that the achievement was reported only once.
        Assert.Equal(new[] { GameService.DEFEAT_DRACULA_ACHIEVEMENT }, Social.reportedAchievements);
        Assert.Equal(GameStateDefinition.FINISH, l_game.stateController.current);
        l_play.frames(60);
        Assert.NotNull(l_play.view<EndGame>());
    }

    [Fact]
    public void theChaserFollowsTheHunterAlongTheTopRow()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "P....C", "######" }));

        // Row 0 is the level's top edge, with no wall above it, so the chaser's route must stay
        // inside the map there: one turn brings it from (5,0) to (4,0).
        swipes(l_play, "R");

        Assert.NotNull(at<Chaser>(l_game, MapController.ENTITY_LAYER, 4, 0));
        Assert.Equal(GameStateDefinition.IDLE, l_game.stateController.current);
    }

    [Fact]
    public void findPathOnABuiltMapGoesRoundWallsUpToTheTopRow()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "P..#..", "...#..", "......", "######" }));
        // The wall in column 3 covers rows 0 and 1, so the way from (0,0) to (4,0) has to run
        // through row 2.
        Grid l_grid = Grid.CreateGrid(l_game.map);

        Pathfinding.FindPath(cell(l_game, 0, 0), cell(l_game, 4, 0), l_grid);

        // The path holds only the steps after the start, so the start is put in front. Every pair
        // of neighbours must be exactly 1 apart, with no diagonal step, and no cell may hold a
        // wall.
        List<Vector2> l_path = l_grid.path.Select(x => (Vector2)x.worldPosition).Prepend(cell(l_game, 0, 0)).ToList();
        Assert.Equal(cell(l_game, 4, 0), l_path.Last());
        Assert.All(l_path.Zip(l_path.Skip(1)), x => Assert.Equal(1f, Vector2.Distance(x.First, x.Second)));
        Assert.All(l_path, x => Assert.Null(l_game.map.getEntity(MapController.PHYSICS_LAYER, x)));

        // the cell beside him is one step away, not a detour through the row below
        Grid l_next = Grid.CreateGrid(l_game.map);
        Pathfinding.FindPath(cell(l_game, 0, 0), cell(l_game, 1, 0), l_next);
        Assert.Equal(new[] { cell(l_game, 1, 0) }, l_next.path.Select(x => (Vector2)x.worldPosition));
    }

    [Fact]
    public void everyShippedLevelIsPlayedToItsEndWithItsSolution()
    {
        // There is one string of moves per shipped level, in order, and each letter is handed to
        // swipes.
        string[] l_solutions = { "TRRRRRRRRRUUURR", "RRRURRRRRR", "LRRRRTRR", "TRRRRRTRRRTRRRRR", "RRRRRRRUUULLLLLUDUDLLL", "RRRRUDLLLL" };
        using Play l_play = Play.start();
        HashSet<System.Type> l_seen = new HashSet<System.Type>();
        // A level added or removed without a matching solution here fails at once.
        Assert.Equal(l_solutions.Length, l_play.app.levelData.getCount());
        GameController l_game = l_play.playLevel();
        for (int l_level = 0; l_level < l_solutions.Length; l_level++)
        {
            // An orthographic camera sees orthographicSize * 2 * aspect world units across, and
            // all of the level's columns must fit inside that.
            Assert.True(l_game.map.level.width <= l_game.cam.orthographicSize * 2f * l_game.cam.aspect, l_game.map.level.name + " is wider than the camera's view");
            foreach (char l_move in l_solutions[l_level])
            {
                // Types are gathered before every move, so an entity that exists only after the
                // last move of a level is not counted.
                l_seen.UnionWith(Object.FindObjectsOfType<Entity>().Select(x => x.GetType()));
                swipes(l_play, l_move.ToString());
            }
            // The level index rides along in the tuple, so a failure message shows which level did
            // not finish.
            Assert.Equal((l_level, GameStateDefinition.FINISH), (l_level, l_game.stateController.current));
            l_play.frames(120);
            // The last level has no next one; after it, the end screen is expected instead.
            if (l_level < l_solutions.Length - 1)
            {
                l_play.click("NextLevelButton");
                l_play.frames(150);
                // The controller is read again from the app once the next level is loaded.
                l_game = l_play.app.gameController;
            }
        }

        Assert.NotNull(l_play.view<EndGame>());
        Assert.Contains(GameService.DEFEAT_DRACULA_ACHIEVEMENT, Social.reportedAchievements);
        // Every Entity subclass except these two bases must have appeared in some shipped level;
        // any class that is missing is reported by name.
        System.Type[] l_bases = { typeof(Character), typeof(PathCharacter) };
        Assert.Empty(typeof(Entity).Assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(Entity)) && !l_bases.Contains(x) && !l_seen.Contains(x)).Select(x => x.Name));
    }
}

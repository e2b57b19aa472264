/*
 * Checks the map rules that gameplay rests on. Each test builds a small level through the
 * GameplayTests helpers. Support and movement are asked of MapController directly, with entities
 * moved into chosen cells. Collisions are played out with move strings passed to swipes, and the
 * hunter's fate is read from the GameController. Input is sent as raw Engine pointer presses, and
 * the direction the game decoded is read back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameplayTests;

/// <summary>
/// The rules the gameplay jobs rest on, grouped: support and movement on a built map, what a
/// collision does to the hunter, swipe against tap from real pointer input.
/// </summary>
public class MapRulesTests
{
    [Fact]
    public void supportAndMovesFollowWhatIsInTheNextCell()
    {
        using Play l_play = play(out GameController l_game, level(new[] {
            "##########",
            "#........#",
            "#..H..#T.#",
            "#..H.....#",
            "#P..^.kwH#",
            "##########" }));
        MapController l_map = l_game.map;
        Player l_player = l_game.player;
        Walker l_walker = Object.FindObjectOfType<Walker>();
        List<string> l_wanted = new List<string>();
        List<string> l_found = new List<string>();
        // Records each case's expected and actual result under its name, so the one Assert.Equal
        // at the end reports every mismatch at once instead of stopping at the first.
        void check(string p_case, bool p_wanted, bool p_found)
        {
            l_wanted.Add(p_case + " " + p_wanted);
            l_found.Add(p_case + " " + p_found);
        }
        // Puts the entity in the given cell only for the canMove query, then restores its start
        // position, so every case is asked against the same untouched map.
        bool moves(Entity p_entity, int p_column, int p_row, Vector2 p_direction)
        {
            Vector2 l_start = p_entity.position;
            p_entity.position = cell(l_game, p_column, p_row);
            bool l_can = l_map.canMove(p_entity, p_direction);
            p_entity.position = l_start;
            return l_can;
        }

        // Columns and rows index the level strings, with row 0 as the first string, and grounded
        // judges the cell beneath: (1,4) is the hunter's own cell, resting on the wall row under
        // it, and (3,1) rests on the ladder top in row 2.
        check("on a wall", true, l_map.grounded(cell(l_game, 1, 4)));
        check("on a ladder's top", true, l_map.grounded(cell(l_game, 3, 1)));
        check("on a closed trap door", true, l_map.grounded(cell(l_game, 7, 1)));
        check("on a crate", true, l_map.grounded(cell(l_game, 6, 3)));
        check("over spikes", false, l_map.grounded(cell(l_game, 4, 3)));
        check("over nothing", false, l_map.grounded(cell(l_game, 2, 3)));
        check("in a ladder over nothing", false, l_map.grounded(cell(l_game, 3, 3)));
        check("in a ladder, climbing, can fall", false, l_map.canFall(cell(l_game, 3, 3), true));
        check("walk onto spikes", true, moves(l_player, 3, 4, Vector2.right));
        check("walk into a crate", false, moves(l_player, 5, 4, Vector2.right));
        check("walk into a wall", false, moves(l_player, 1, 4, Vector2.left));
        check("jump from the floor", true, moves(l_player, 1, 4, Vector2.up));
        check("jump in mid-air", false, moves(l_player, 2, 3, Vector2.up));
        check("climb in a ladder over nothing", true, moves(l_player, 3, 3, Vector2.up));
        check("jump under a wall", false, moves(l_player, 6, 3, Vector2.up));
        check("step down onto a ladder", true, moves(l_player, 3, 1, Vector2.down));
        check("step down onto a closed trap door", false, moves(l_player, 7, 1, Vector2.down));
        // Both start from (7,4) with a ladder at (8,4) to the right; the hunter may enter it, the
        // walker may not.
        check("hunter onto a ladder", true, moves(l_player, 7, 4, Vector2.right));
        check("walker onto a ladder", false, moves(l_walker, 7, 4, Vector2.right));
        Assert.Equal(l_wanted, l_found);
    }

    [Fact]
    public void aFallingWalkerIsPlannedFirstAndLandsBeforeAnotherWalksUnderIt()
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#######", "#..w..#", "#.....#", "#....W#", "#######", "#P....#", "#######" }));

        // The upper walker at (3,1) must drop to (3,3) while the other starts at (5,3) on that
        // same row; finding one walker in each of (3,3) and (4,3) shows the fall landed first.
        swipes(l_play, "RR");

        Assert.NotNull(at<Walker>(l_game, MapController.ENTITY_LAYER, 3, 3));
        Assert.NotNull(at<Walker>(l_game, MapController.ENTITY_LAYER, 4, 3));
    }

    [Theory]
    [InlineData("walking into a walker", "#####/#PW.#/#####", "", "R", "dead")]
    [InlineData("falling onto spikes", "#####/#P..#/##^##/#####", "", "R", "dead")]
    [InlineData("a walker walking into him", "######/#P.W.#/######", "", "R", "dead")]
    [InlineData("a fireball entering his cell", "#####/#v..#/#...#/#..P#/#####", "1,1,1,2", "LL", "dead")]
    [InlineData("walking into a ghost", "#####/#...#/#...#/#gP.#/#####", "1,3,1,1", "L", "dead")]
    [InlineData("a ghost moving into him", "#####/#g..#/#...#/#P..#/#####", "1,1,1,3", "T", "dead")]
    [InlineData("a crate over his head stops a fireball", "###/#v#/#k#/#P#/###", "1,1,1,2", "T", "alive")]
    [InlineData("standing on a walker's head", "####/#P.#/#W##/####", "", "T", "head")]
    public void aCollisionDecidesTheHuntersFate(string p_case, string p_rows, string p_path, string p_moves, string p_outcome)
    {
        int[] l_path = p_path.Split(',', System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        // An empty path string yields no numbers and an empty paths list; otherwise "1,3,1,1"
        // gives x 1, y 3 and two points, (1,3) then (1,1).
        string l_paths = l_path.Length == 0 ? "[]" : string.Format("[ {{ \"x\": {0}, \"y\": {1}, \"pts\": [ {{ \"x\": {0}, \"y\": {1} }}, {{ \"x\": {2}, \"y\": {3} }} ] }} ]", l_path[0], l_path[1], l_path[2], l_path[3]);
        using Play l_play = play(out GameController l_game, level(p_rows.Split('/'), "\"conn\": [], \"paths\": " + l_paths));

        swipes(l_play, p_moves);

        // A dead hunter is one no longer active, and a live one who stood on a walker's head shows
        // in walkOnHeadCount; the case name prefixes both sides so a failure names its case.
        Assert.Equal(p_case + ": " + p_outcome, p_case + ": " + (!l_game.player.active ? "dead" : l_game.walkOnHeadCount > 0 ? "head" : "alive"));
    }

    [Theory]
    [InlineData(39f, 0f, SwipeDirection.TAP)]
    [InlineData(40f, 0f, SwipeDirection.RIGHT)]
    [InlineData(-60f, 59f, SwipeDirection.LEFT)]
    [InlineData(30f, 50f, SwipeDirection.UP)]
    [InlineData(-10f, -300f, SwipeDirection.DOWN)]
    public void aPressAndReleaseIsATapUnderFortyPixelsElseASwipeAlongItsMainAxis(float p_x, float p_y, int p_flag)
    {
        using Play l_play = play(out GameController l_game, level(new[] { "#####", "#...#", "#.P.#", "#####" }));
        // Every case presses at this fixed point and releases at its own offset from it.
        Vector2 l_press = new Vector2(300f, 500f);

        Engine.PointerDown(l_press);
        // Offsets under 40 pixels count as a tap, so (39,0) taps while (40,0) swipes right; longer
        // ones follow the larger axis, so (-60,59) is left and (30,50) is up.
        Engine.PointerUp(l_press + new Vector2(p_x, p_y));
        // Two frames let the game read the released pointer before the direction is checked.
        l_play.frames(2);

        Assert.Equal(p_flag, l_game.inputDirection);
    }
}

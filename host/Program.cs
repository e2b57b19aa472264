// The example host: does the engine's part for the game. It loads the first scene's content (the
// Application prefab), then runs frames from commands typed or piped on standard input, and prints
// what was logged (sounds, urls, ads) and the screen as text. No game rules live here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the engine from the console: each input line becomes queued input and a fixed run of
/// frames, after which the log and a text picture of the screen are printed.
/// </summary>
public static class Program
{
    /// <summary>
    /// Frames run after each input so the game's reaction can play out: at Engine.FRAME_TIME of
    /// 1/60 s and a time scale of 1, 30 frames are half a second.
    /// </summary>
    private const int INPUT_FRAMES = 30;

    /// <summary>
    /// Maps a class name to its map letter; filled by letter() and never cleared, so a class keeps
    /// its letter in every map printed during the run.
    /// </summary>
    private static readonly Dictionary<string, char> s_letters = new Dictionary<string, char>();

    public static int Main(string[] p_args)
    {
        // Unknown arguments are skipped, and so is a "--platform" with no word after it; a name
        // that is not a RuntimePlatform member makes Enum.Parse throw before the engine starts.
        for (int l_i = 0; l_i < p_args.Length; l_i++)
        {
            if (p_args[l_i] == "--platform" && l_i + 1 < p_args.Length)
            {
                Application.platform = Enum.Parse<RuntimePlatform>(p_args[++l_i]);
            }
            else if (p_args[l_i] == "--offline")
            {
                Application.internetReachability = NetworkReachability.NotReachable;
            }
        }

        // Reset drops any earlier engine state, and Start runs the game's initialise-on-load
        // methods, so they have run before the Application prefab is created.
        Engine.Reset();
        Engine.Start();
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Application"));
        // One frame runs Start and Update on the new objects, so their first log lines print
        // before any command is read.
        Engine.Step();
        printLog();

        string l_line;
        // The loop ends when the game asks to quit (checked before each read), when input runs
        // out, or on the quit command.
        while (!Application.quitRequested && (l_line = Console.ReadLine()) != null)
        {
            // A blank line is skipped with no echo and no screen; words after the second are
            // ignored.
            string[] l_words = l_line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (l_words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + l_line.Trim());
            if (!run(l_words))
            {
                break;
            }
            printLog();
            Console.WriteLine(screen());
        }
        if (Application.quitRequested)
        {
            Console.WriteLine("The game quit.");
        }
        return 0;
    }

    private static bool run(string[] p_words)
    {
        string l_argument = p_words.Length > 1 ? p_words[1] : string.Empty;
        Vector2 l_centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        switch (p_words[0])
        {
            case "frames":
                // A missing or non-numeric count makes int.Parse throw, and nothing here catches
                // it; a count of zero or less runs no frames.
                Engine.Frames(int.Parse(l_argument));
                break;
            case "click":
                if (!Engine.Click(l_argument))
                {
                    Console.WriteLine("No active, uncovered button or UI object named " + l_argument);
                    break;
                }
                // Click queues a press and a release, and the engine applies one pointer event a
                // frame, so two frames deliver both before INPUT_FRAMES of reaction.
                Engine.Frames(2 + INPUT_FRAMES);
                break;
            case "swipe":
                Vector2 l_direction = l_argument switch
                {
                    "left" => Vector2.left,
                    "right" => Vector2.right,
                    "up" => Vector2.up,
                    "down" => Vector2.down,
                    _ => Vector2.zero
                };
                if (l_direction == Vector2.zero)
                {
                    Console.WriteLine("swipe left|right|up|down");
                    break;
                }
                // The press applies on the first of three frames, and the release on the frame
                // after them, 200 pixels away: a left swipe on an 800 by 600 screen goes from
                // (400, 300) to (200, 300).
                Engine.PointerDown(l_centre);
                Engine.Frames(3);
                Engine.PointerUp(l_centre + l_direction * 200f);
                Engine.Frames(INPUT_FRAMES);
                break;
            case "tap":
                Engine.PointerDown(l_centre);
                // This Step applies the press on its own, so the release at the same point comes
                // one frame later.
                Engine.Step();
                Engine.PointerUp(l_centre);
                Engine.Frames(INPUT_FRAMES);
                break;
            case "key":
                // Only the name of a KeyCode member, in matching case, parses.
                if (!Enum.TryParse(l_argument, out KeyCode l_key))
                {
                    Console.WriteLine("No key named " + l_argument + "; the game reads Escape");
                    break;
                }
                Engine.KeyDown(l_key);
                Engine.Frames(INPUT_FRAMES);
                break;
            case "screen":
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("Commands: frames N, click NAME, swipe left|right|up|down, tap, key NAME, screen, quit");
                break;
        }
        return true;
    }

    private static void printLog()
    {
        foreach (string l_line in Engine.TakeLog())
        {
            Console.WriteLine("  | " + l_line);
        }
    }

    /// <summary>
    /// The open views, then what shows outside them: a faded-in canvas group (the promotion popup,
    /// the transition) or the purchase overlay; then the map while a level is loaded.
    /// </summary>
    private static string screen()
    {
        StringBuilder l_text = new StringBuilder();
        // Only the outermost active views get a section; a nested view is listed inside its
        // ancestor's section, which gathers children at every depth. The check starts at the
        // parent, so a view doesn't count as being inside itself.
        foreach (View l_view in UnityEngine.Object.FindObjectsOfType<View>().Where(x => x.gameObject.activeInHierarchy && !insideView(x.transform.parent)))
        {
            section(l_text, l_view);
        }
        foreach (CanvasGroup l_group in UnityEngine.Object.FindObjectsOfType<CanvasGroup>())
        {
            // A canvas group is listed while it is active, not fully transparent, and neither on
            // nor under a view, since the loop above already covers views.
            if (l_group.gameObject.activeInHierarchy && l_group.alpha > 0f && !insideView(l_group.transform))
            {
                section(l_text, l_group);
            }
        }
        foreach (PurchaseLoading l_overlay in UnityEngine.Object.FindObjectsOfType<PurchaseLoading>().Where(x => x.gameObject.activeInHierarchy))
        {
            section(l_text, l_overlay);
        }
        MapController l_map = UnityEngine.Object.FindObjectOfType<MapController>();
        if (l_map != null && l_map.level != null)
        {
            l_text.Append(map(l_map));
        }
        return l_text.ToString();
    }

    private static bool insideView(Transform p_transform)
    {
        return p_transform != null && (p_transform.GetComponent<View>() != null || insideView(p_transform.parent));
    }

    private static void section(StringBuilder p_text, Component p_root)
    {
        // A "(Clone)" in the name of an instantiated copy is dropped, so the copy reads as its
        // prefab's name.
        p_text.AppendLine("[" + p_root.name.Replace("(Clone)", string.Empty) + "]");
        foreach (Button l_button in p_root.GetComponentsInChildren<Button>())
        {
            p_text.AppendLine("  button " + l_button.name + (l_button.interactable ? string.Empty : " (not interactable)"));
        }
        foreach (Text l_label in p_root.GetComponentsInChildren<Text>())
        {
            if (!string.IsNullOrEmpty(l_label.text))
            {
                p_text.AppendLine("  text " + l_label.name + ": " + l_label.text);
            }
        }
        // Images on a button are skipped because the button's own line already names that object.
        foreach (Image l_image in p_root.GetComponentsInChildren<Image>().Where(x => x.enabled && x.sprite != null && x.GetComponent<Button>() == null))
        {
            p_text.AppendLine("  image " + l_image.name + ": " + l_image.sprite.name);
        }
    }

    /// <summary>
    /// One letter a cell: what the highest of MapController's layers holds there, unless a live
    /// entity of a higher layer stands there outside them (a ghost in a wall, the cross on an empty
    /// cell), as the game draws it on top; the legend names each letter's class. Then each sign's
    /// hint while it shows.
    /// </summary>
    private static string map(MapController p_map)
    {
        // Gathers active, unerased entities that the map doesn't hold at their own layer and cell,
        // keeping the one of the highest layer per cell; these are drawn over the grid.
        Dictionary<Vector2, Entity> l_cells = new Dictionary<Vector2, Entity>();
        foreach (Entity l_entity in UnityEngine.Object.FindObjectsOfType<Entity>())
        {
            if (!l_entity.active || l_entity.erased || p_map.getEntity(l_entity.layer, l_entity.position) == l_entity)
            {
                continue;
            }
            if (!l_cells.TryGetValue(l_entity.position, out Entity l_other) || l_other.layer < l_entity.layer)
            {
                l_cells[l_entity.position] = l_entity;
            }
        }
        HashSet<string> l_shown = new HashSet<string>();
        StringBuilder l_text = new StringBuilder("map " + p_map.level.name + "\n");
        // Rows run from y = height down to 1, so the top row prints first, and cells run from x =
        // 0 to width - 1: a level 3 high and 2 wide prints rows 3, 2 and 1, each of cells 0 and 1.
        for (int l_y = p_map.level.height; l_y > 0; l_y--)
        {
            for (int l_x = 0; l_x < p_map.level.width; l_x++)
            {
                Vector2 l_cell = new Vector2(l_x, l_y);
                Entity l_entity = null;
                // The scan runs from ENEMY_MISSILE_LAYER down to 0 and stops at the first hit,
                // which leaves the entity of the highest filled layer.
                for (int l_layer = MapController.ENEMY_MISSILE_LAYER; l_layer >= 0 && l_entity == null; l_layer--)
                {
                    l_entity = p_map.getEntity(l_layer, l_cell);
                }
                // A loose entity wins only from a strictly higher layer, or where the grid holds
                // nothing.
                if (l_cells.TryGetValue(l_cell, out Entity l_loose) && (l_entity == null || l_loose.layer > l_entity.layer))
                {
                    l_entity = l_loose;
                }
                if (l_entity != null)
                {
                    l_shown.Add(l_entity.GetType().Name);
                    l_text.Append(letter(l_entity));
                }
                else
                {
                    l_text.Append('.');
                }
            }
            l_text.Append('\n');
        }
        // Only classes drawn in this map enter the legend, though s_letters holds every class seen
        // during the run.
        l_text.AppendLine("legend: " + string.Join(", ", s_letters.Where(x => l_shown.Contains(x.Key)).Select(x => x.Value + " " + x.Key)));
        foreach (Sign l_sign in UnityEngine.Object.FindObjectsOfType<Sign>())
        {
            // Any sprite animation under a sign, other than the sign's own animator, counts as a
            // hint.
            foreach (SpriteAnimation l_hint in l_sign.GetComponentsInChildren<SpriteAnimation>().Where(x => x != l_sign.getAnimator()))
            {
                l_text.AppendLine("hint over the sign at " + l_sign.position + ": " + l_hint.currentAnimationName);
            }
        }
        return l_text.ToString();
    }

    /// <summary>
    /// A class keeps its letter for the whole run: the hunter '@', walls '#', the others the first
    /// free letter of their class name, upper case first.
    /// </summary>
    private static char letter(Entity p_entity)
    {
        string l_kind = p_entity.GetType().Name;
        if (!s_letters.TryGetValue(l_kind, out char l_letter))
        {
            // For "Ghost" the choices are "GHOSTghost" and then A to Z, so it gets 'G' if that is
            // free; a later "Gem" finds 'G' taken and gets 'E'. First throws if every choice is
            // taken.
            string l_choices = l_kind == "Player" ? "@" : l_kind == "TiledWall" ? "#" : l_kind.ToUpper() + l_kind.ToLower() + "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            l_letter = l_choices.First(x => !s_letters.ContainsValue(x));
            s_letters[l_kind] = l_letter;
        }
        return l_letter;
    }
}

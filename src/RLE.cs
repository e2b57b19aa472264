using System.Collections.Generic;

/// <summary>
/// Run-length text of one level layer, as Level.decode reads it: the cells row-major, top row
/// first, separated by the cell separator (','). A cell is either an id ("TiledWallMC", "-" for
/// empty) or a count, the count separator (':') and an id for that many equal cells. For example
/// "3:TiledWallMC,-,2:-" is TiledWallMC, TiledWallMC, TiledWallMC, -, -, -.
/// </summary>
public static class RLE
{
    public static List<string> uncompress(string p_data, char p_countSeparator, char p_cellSeparator)
    {
        List<string> l_cells = new List<string>();
        foreach (string l_run in p_data.Split(p_cellSeparator))
        {
            string l_text = l_run.Trim();
            int l_separator = l_text.IndexOf(p_countSeparator);
            if (l_separator < 0)
            {
                l_cells.Add(l_text);
                continue;
            }
            int l_count = int.Parse(l_text.Substring(0, l_separator));
            string l_id = l_text.Substring(l_separator + 1);
            for (int l_i = 0; l_i < l_count; l_i++)
            {
                l_cells.Add(l_id);
            }
        }
        return l_cells;
    }
}

using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The slots at the board's side that deal the two-cell pieces the player drags onto the board (SourceBlockArray
/// shows them). It reads five stage fields, each a list split by '/', with Cell's colour and tag names in any case:
/// - limit_color: the colours dealt, e.g. "Red/Blue/Green"; empty deals the four plain colours. A plain colour that a
///   goal on the board has is dealt too.
/// - source_setup: a letter a slot, V for vertical pieces and H for horizontal ones, e.g. "V/H/V".
/// - disable_slot: the slots that are off, counted from 0, e.g. "2"; empty for none.
/// - special_gen: the special cells that may come: a colour (Halo, Ring, Void, Nexus, Obstacle) takes the place of
///   the dealt colour, a tag (Goal, Holy, Shadow, Bomb, Cross) goes on it; e.g. "Halo/Bomb"; empty for none.
/// - special_gen_rate: for each special, the chance in percent that a dealt cell is it, e.g. "10/5".
/// </summary>
public class SourceSetup : MonoBehaviour
{
    /// <summary>
    /// A slot: which way its pieces lie, and the two cells of the piece it holds (null when the slot is off). A
    /// vertical piece has Cells[0] above Cells[1], a horizontal one Cells[0] left of Cells[1].
    /// </summary>
    [Serializable]
    public class Source
    {
        public bool Vertical;
        public Cell[] Cells;
    }

    public SourceBlockArray Blocks;

    List<Cell.Colors> colors;
    Cell[] specials;
    int[] rates;
    Source[] sources;
    bool shuffling;

    static string[] Split(string list)
    {
        string[] items = list.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++)
            items[i] = items[i].Trim();
        return items;
    }

    /// <summary>
    /// Sets the colours dealt, which the board's random cells take too.
    /// </summary>
    public void PreInitialize(string limitColor)
    {
        colors = new List<Cell.Colors>();
        foreach (string name in Split(limitColor))
            colors.Add((Cell.Colors)Enum.Parse(typeof(Cell.Colors), name, true));
        if (colors.Count == 0)
            for (Cell.Colors c = Cell.Colors.Red; c < Cell.Colors.NormalCount; c++)
                colors.Add(c);
    }

    public List<Cell.Colors> GetColors()
    {
        return colors;
    }

    /// <summary>
    /// Sets the slots and deals each open one a piece, or takes the slots of a resumed game.
    /// </summary>
    public void Initialize(string sourceSetup, string disableSlot, string specialGen, string specialGenRate, Source[] resumed, Grid grid)
    {
        for (Cell.Colors c = Cell.Colors.Red; c < Cell.Colors.NormalCount; c++)
            if (!colors.Contains(c) && grid.HasColorGoalBlock(c))
                colors.Add(c);
        specials = Array.ConvertAll(Split(specialGen), name =>
        {
            Cell.Colors color;
            if (Enum.TryParse(name, true, out color))
                return new Cell(color, Cell.Tags.None, 1);
            return new Cell(Cell.Colors.Random, (Cell.Tags)Enum.Parse(typeof(Cell.Tags), name, true), 1);
        });
        rates = Array.ConvertAll(Split(specialGenRate), rate => Convert.ToInt32(rate));

        sources = resumed;
        if (sources == null)
        {
            string[] slots = Split(sourceSetup);
            List<string> off = new List<string>(Split(disableSlot));
            sources = new Source[slots.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                sources[i] = new Source { Vertical = slots[i].ToUpperInvariant() == "V" };
                if (!off.Contains(i.ToString()))
                    sources[i].Cells = Deal();
            }
        }
        Blocks.Show(sources);
    }

    Cell[] Deal()
    {
        Cell[] cells = new Cell[2];
        for (int k = 0; k < 2; k++)
        {
            cells[k] = new Cell(colors[UnityEngine.Random.Range(0, colors.Count)], Cell.Tags.None, 1);
            int roll = UnityEngine.Random.Range(0, 100);
            for (int i = 0; i < specials.Length; i++)
            {
                roll -= rates[i];
                if (roll >= 0)
                    continue;
                if (specials[i].Color != Cell.Colors.Random)
                    cells[k].Color = specials[i].Color;
                else
                    cells[k].Tag = specials[i].Tag;
                break;
            }
        }
        return cells;
    }

    /// <summary>
    /// Deals a slot its next piece once its piece is on the board.
    /// </summary>
    public void Refill(int slot)
    {
        sources[slot].Cells = Deal();
        Blocks.Show(sources);
    }

    public bool HasVertical()
    {
        return Array.Exists(sources, s => s.Cells != null && s.Vertical);
    }

    public bool HasHorizontal()
    {
        return Array.Exists(sources, s => s.Cells != null && !s.Vertical);
    }

    /// <summary>
    /// GameTool's OnChanged: with the Shuffle tool or the shuffle boost in use, every open slot is dealt anew, the
    /// tool is spent and put down, and the shuffle is tracked.
    /// </summary>
    public void OnToolChanged(GameTool tool)
    {
        GameToolType type = tool.InUseTool;
        if (shuffling || (type != GameToolType.Shuffle && type != GameToolType.ShuffleBoost))
            return;
        shuffling = true;
        ChangeOpenSlots(s => s.Cells = Deal());
        foreach (DragControl piece in Blocks.Pieces)
            GameBlock.Grow(piece.transform).SetDelay(EffectHub.Instance.ShuffleGrowDelay);
        EffectHub.Instance.PlayShuffleSound();
        tool.UseTool();
        tool.SetInUseTool(string.Empty);
        if (type == GameToolType.Shuffle)
            Blocks.View.TrackShuffle();
        else
            Blocks.View.TrackBoostShuffle();
        shuffling = false;
    }

    void ChangeOpenSlots(Action<Source> change)
    {
        foreach (Source s in sources)
            if (s.Cells != null)
                change(s);
        Blocks.Show(sources);
    }

    /// <summary>
    /// Bomb and Cross boosts: the piece of every open slot gets the tag on a plain cell.
    /// </summary>
    public void OnTagBoost(Cell.Tags tag)
    {
        ChangeOpenSlots(s =>
        {
            Cell cell = s.Cells[0].Tag == Cell.Tags.None ? s.Cells[0] : s.Cells[1];
            if (!cell.IsColor())
                cell.Color = colors[UnityEngine.Random.Range(0, colors.Count)];
            cell.Tag = tag;
        });
    }

    /// <summary>
    /// Nexus boost: the first cell of every open slot's piece becomes an untagged cell of the colour.
    /// </summary>
    public void OnNexusBoost(Cell.Colors color)
    {
        ChangeOpenSlots(s => s.Cells[0] = new Cell(color, Cell.Tags.None, 1));
    }

    /// <summary>
    /// Ray boost: both cells of every open slot's piece take one colour (its first plain one), so each lays a line of
    /// a colour; tags stay.
    /// </summary>
    public void BoostRay()
    {
        ChangeOpenSlots(s =>
        {
            Cell.Colors color = colors[UnityEngine.Random.Range(0, colors.Count)];
            if (s.Cells[1].IsColor())
                color = s.Cells[1].Color;
            if (s.Cells[0].IsColor())
                color = s.Cells[0].Color;
            foreach (Cell cell in s.Cells)
                cell.Color = color;
        });
    }

    /// <summary>
    /// Deflection boost: every open slot turns, dealing horizontal pieces where it dealt vertical ones and back.
    /// </summary>
    public void BoostDeflection()
    {
        ChangeOpenSlots(s => s.Vertical = !s.Vertical);
    }
}

using System;
using UnityEngine;

/// <summary>
/// The pieces in the source slots, a DragControl a slot, showing what SourceSetup deals. They can be dragged except
/// while GameView's OnDisableSource holds them (a chain of clears), until its OnEnableSource.
/// </summary>
public class SourceBlockArray : MonoBehaviour
{
    public GameView View;
    public DragControl[] Pieces;
    SourceSetup.Source[] sources = new SourceSetup.Source[0];

    void Start()
    {
        View.OnDisableSource.AddListener(() => SetDraggable(false));
        View.OnEnableSource.AddListener(() => SetDraggable(true));
    }

    void SetDraggable(bool draggable)
    {
        foreach (DragControl piece in Pieces)
            piece.enabled = draggable;
    }

    public void Show(SourceSetup.Source[] slots)
    {
        sources = slots;
        for (int i = 0; i < Pieces.Length; i++)
            Pieces[i].Show(i < slots.Length ? slots[i] : null);
    }

    /// <summary>
    /// A copy of the slots, for GameKeeper's snapshot.
    /// </summary>
    public SourceSetup.Source[] GetSources()
    {
        return Array.ConvertAll(sources, s => new SourceSetup.Source
        {
            Vertical = s.Vertical,
            Cells = s.Cells == null ? null : Array.ConvertAll(s.Cells, c => new Cell(c))
        });
    }
}

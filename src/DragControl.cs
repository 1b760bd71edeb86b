using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A dealt piece in its slot. Dragged, it follows the pointer and GameView shows where it would land; dropped where
/// GameView takes it, its slot deals the next piece; otherwise it goes back to its slot, as it does when the dragging
/// is stopped (disabled).
/// </summary>
public class DragControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public SourceBlockArray Owner;
    public int Slot;
    /// <summary>
    /// The piece's two cells, 1.38 apart about its centre as on the board.
    /// </summary>
    public GameBlock[] Blocks;

    SourceSetup.Source source;
    Vector3 home;
    Vector3 grab;
    bool dragging;

    public void Show(SourceSetup.Source slot)
    {
        source = slot;
        gameObject.SetActive(slot != null && slot.Cells != null);
        if (!gameObject.activeSelf)
            return;
        for (int k = 0; k < 2; k++)
        {
            float shift = k == 0 ? 0.69f : -0.69f;
            Blocks[k].transform.localPosition = slot.Vertical ? new Vector3(0f, shift, 0f) : new Vector3(-shift, 0f, 0f);
            Blocks[k].Initialize(slot.Cells[k]);
        }
    }

    Vector3 PointerInWorld(PointerEventData eventData)
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(eventData.position);
        world.z = transform.position.z;
        return world;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled)
            return;
        home = transform.localPosition;
        grab = transform.position - PointerInWorld(eventData);
        dragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!dragging)
            return;
        transform.position = PointerInWorld(eventData) + grab;
        Owner.View.OnSourceDrag(transform.position, source.Vertical);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
            return;
        dragging = false;
        transform.position = PointerInWorld(eventData) + grab;
        // The board keeps the cells it is given, so it gets copies.
        Cell[] cells = { new Cell(source.Cells[0]), new Cell(source.Cells[1]) };
        bool placed = Owner.View.OnSourceDrop(transform.position, cells, source.Vertical);
        transform.localPosition = home;
        if (placed)
        {
            Owner.View.SourceSetup.Refill(Slot);
            GameBlock.Grow(transform);
            Owner.View.OnSourceUpdate();
        }
    }

    void OnDisable()
    {
        if (!dragging)
            return;
        dragging = false;
        transform.localPosition = home;
        // Off the board, so GameView hides the landing preview.
        Owner.View.OnSourceDrag(transform.position, source.Vertical);
    }
}

using UnityEngine;

public class BorderBlock : MonoBehaviour
{
	/// <summary>
	/// Wired to GameView.OnBorderChange, on an inactive block: lays a copy of it on every place of the board and its
	/// outer frame that holds no cell but touches one, with an edge towards each side cell (1 below, 2 right, 4 left,
	/// 8 above) and a corner towards each diagonal cell that no side covers (1 up-left, 2 up-right, 4 down-left,
	/// 8 down-right).
	/// </summary>
	public void LayAround (GameView view)
	{
		Grid grid = view.GetGame ().Grid;
		ForEach.InGridAndOuterFrame (grid.Cells, (cell, i, j) => {
			System.Func<int, int, bool> has = (x, y) => grid.GetCell (i + x, j + y) != null;
			if (cell != null)
				return;
			int edge = (has (0, -1) ? 1 : 0) | (has (1, 0) ? 2 : 0) | (has (-1, 0) ? 4 : 0) | (has (0, 1) ? 8 : 0);
			int corner = (has (-1, 1) && !has (-1, 0) && !has (0, 1) ? 1 : 0) | (has (1, 1) && !has (1, 0) && !has (0, 1) ? 2 : 0)
				| (has (-1, -1) && !has (-1, 0) && !has (0, -1) ? 4 : 0) | (has (1, -1) && !has (1, 0) && !has (0, -1) ? 8 : 0);
			if (edge == 0 && corner == 0)
				return;
			GameObject copy = Instantiate (gameObject, view.transform);
			copy.SetActive (true);
			copy.transform.localPosition = GameBlock.ComputeLocalPosition (i, j);
			copy.GetComponent<BorderBlock> ().Set (edge, corner);
		});
	}

	/// <summary>
	/// edge and corner are codes 0 to 15; zero hides the matching child instead of assigning a
	/// sprite, and child 0 must be the edge and child 1 the corner.
	/// </summary>
	public void Set (int edge, int corner)
	{
		Transform edgeTransform = transform.GetChild(0);
		if (edge > 0) {
			var graphic = BorderSprites.GetEdge (edge);
			edgeTransform.eulerAngles = new Vector3 (0, 0, graphic.Angle);
			edgeTransform.GetComponent<SpriteRenderer>().sprite = graphic.Picture;
		} else {
			edgeTransform.gameObject.SetActive (false);
		}
		Transform cornerTransform = transform.GetChild(1);
		if (corner > 0) {
			var graphic = BorderSprites.GetCorner (corner);
			cornerTransform.eulerAngles = new Vector3 (0, 0, graphic.Angle);
			cornerTransform.GetComponent<SpriteRenderer>().sprite = graphic.Picture;
		} else {
			cornerTransform.gameObject.SetActive (false);
		}
	}
}

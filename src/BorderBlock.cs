using UnityEngine;

public class BorderBlock : MonoBehaviour
{
	/// <summary>
	/// edge and corner are codes 0 to 15; zero hides the matching child instead of assigning a
	/// sprite, and child 0 must be the edge and child 1 the corner.
	/// </summary>
	public void Set (int edge, int corner)
	{
		Transform edgeTransform = transform.GetChild(0);
		if (edge > 0) {
			var article = BorderSprites.GetEdge (edge);
			edgeTransform.eulerAngles = new Vector3 (0, 0, article.Angle);
			edgeTransform.GetComponent<SpriteRenderer>().sprite = article.Picture;
		} else {
			edgeTransform.gameObject.SetActive (false);
		}
		Transform cornerTransform = transform.GetChild(1);
		if (corner > 0) {
			var article = BorderSprites.GetCorner (corner);
			cornerTransform.eulerAngles = new Vector3 (0, 0, article.Angle);
			cornerTransform.GetComponent<SpriteRenderer>().sprite = article.Picture;
		} else {
			cornerTransform.gameObject.SetActive (false);
		}
	}
}

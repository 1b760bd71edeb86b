/*
 * Maps the 4-bit neighbour codes that BorderBlock.Set passes in to a sprite and a z rotation in
 * degrees, with one table for edges and one for corners, plus a single board sprite. The static
 * constructor fills all three once, on the first access to the class, and reads every sprite from
 * BlockSprites.Instance, so that instance must exist before any border is laid.
 */
using UnityEngine;

public class BorderSprites
{
	/// <summary>
	/// Pairs a sprite with the angle that BorderBlock.Set writes into the z of the child's
	/// eulerAngles.
	/// </summary>
	public class Graphic
	{
		public Sprite Picture;
		public float Angle;

		public Graphic (Sprite s, float a)
		{
			Picture = s;
			Angle = a;
		}
	}
	/// <summary>
	/// Indexed by codes 0 to 15; a code outside that range makes GetEdge or GetCorner throw
	/// IndexOutOfRangeException.
	/// </summary>
	private static Graphic[] edges;
	private static Graphic[] corners;
	private static Sprite board;

	static BorderSprites ()
	{
		// edges
		edges = new Graphic[16];
		// Entry 0 holds no sprite; BorderBlock.Set never asks for it, since it hides the child
		// when the code is 0.
		edges[ 0] = new Graphic (null, 0);
		// Each single-bit code reuses one sprite turned by its angle, and codes of the same shape
		// likewise share a sprite, so 3 (bits 1 and 2) and 12 (bits 4 and 8) differ only in
		// rotation.
		edges[ 1] = new Graphic (BlockSprites.Instance.GetSprite ("edge_02"), -90);   // H
		edges[ 2] = new Graphic (BlockSprites.Instance.GetSprite ("edge_02"), 0);   // H
		edges[ 4] = new Graphic (BlockSprites.Instance.GetSprite ("edge_02"), 180);   // H
		edges[ 8] = new Graphic (BlockSprites.Instance.GetSprite ("edge_02"), 90);   // H
		edges[ 3] = new Graphic (BlockSprites.Instance.GetSprite ("edge_05"), 90);   // C
		edges[ 5] = new Graphic (BlockSprites.Instance.GetSprite ("edge_05"), 0);   // C
		edges[ 10] = new Graphic (BlockSprites.Instance.GetSprite ("edge_05"), 180);   // C
		edges[ 12] = new Graphic (BlockSprites.Instance.GetSprite ("edge_05"), -90);   // C
		// In BorderBlock's bit order, codes 6 and 9 join opposite sides, so one sprite serves
		// both, at 0 and 90 degrees.
		edges[ 6] = new Graphic (BlockSprites.Instance.GetSprite ("edge_06"), 0);   // T
		edges[ 9] = new Graphic (BlockSprites.Instance.GetSprite ("edge_06"), 90);   // T
		edges[ 7] = new Graphic (BlockSprites.Instance.GetSprite ("edge_07"), 0);   // U
		edges[11] = new Graphic (BlockSprites.Instance.GetSprite ("edge_07"), 90);   // U
		edges[13] = new Graphic (BlockSprites.Instance.GetSprite ("edge_07"), -90);   // U
		edges[14] = new Graphic (BlockSprites.Instance.GetSprite ("edge_07"), 180);   // U
		edges[15] = new Graphic (BlockSprites.Instance.GetSprite ("edge_15"), 0);   // I

		// corners
		corners = new Graphic[16];
		corners[ 0] = new Graphic (null, 0);
		corners[ 1] = new Graphic (BlockSprites.Instance.GetSprite ("corner_02"), 90);   // H
		corners[ 2] = new Graphic (BlockSprites.Instance.GetSprite ("corner_02"), 0);   // H
		corners[ 4] = new Graphic (BlockSprites.Instance.GetSprite ("corner_02"), 180);   // H
		corners[ 8] = new Graphic (BlockSprites.Instance.GetSprite ("corner_02"), -90);   // H
		corners[ 3] = new Graphic (BlockSprites.Instance.GetSprite ("corner_05"), -90);   // C
		corners[ 5] = new Graphic (BlockSprites.Instance.GetSprite ("corner_05"), 0);   // C
		corners[10] = new Graphic (BlockSprites.Instance.GetSprite ("corner_05"), 180);   // C
		corners[12] = new Graphic (BlockSprites.Instance.GetSprite ("corner_05"), 90);   // C
		corners[ 6] = new Graphic (BlockSprites.Instance.GetSprite ("corner_06"), 0);   // T
		corners[ 9] = new Graphic (BlockSprites.Instance.GetSprite ("corner_06"), 90);   // T
		corners[ 7] = new Graphic (BlockSprites.Instance.GetSprite ("corner_07"), 0);   // U
		corners[11] = new Graphic (BlockSprites.Instance.GetSprite ("corner_07"), -90);   // U
		corners[13] = new Graphic (BlockSprites.Instance.GetSprite ("corner_07"), 90);   // U
		corners[14] = new Graphic (BlockSprites.Instance.GetSprite ("corner_07"), 180);   // U
		corners[15] = new Graphic (BlockSprites.Instance.GetSprite ("corner_15"), 0);   // I

		// board
		board = BlockSprites.Instance.GetSprite ("board");

	}

	public static Graphic GetEdge (int code)
	{
		return edges[code];
	}

	public static Graphic GetCorner (int code)
	{
		return corners[code];
	}

	public static Sprite GetBoard ()
	{
		return board;
	}
}

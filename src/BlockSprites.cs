/*
 * Maps cells, power kinds and hit-point decals to sprites by building string keys and looking them
 * up in a name-indexed table that Awake fills from the sprite collection. The cell, power and
 * decal lookups fall back to the sprite named "exception" when a key is missing. Awake also
 * publishes the component through the static Instance, so the last one awakened wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockSprites : MonoBehaviour
{
	public SpriteCollection Collection;
	private Dictionary<string, Sprite> table;

	private string[] colorNames, tagNames;

	public static BlockSprites Instance;

	// Use this for initialization
	void Awake() {
		Instance = this;

		if(Collection.List != null) {
			table = new Dictionary<string, Sprite>();
			foreach (var s in Collection.List) {
				// Later sprites with the same name overwrite earlier ones.
				table[s.name] = s;
			}
		}

		// Indexed by the byte value of Cell.Colors, so the slot order must follow that enum's
		// values.
		colorNames = new string[9];
		colorNames[ 0 ] = "red";
		colorNames[ 1 ] = "blue";
		colorNames[ 2 ] = "green";
		colorNames[ 3 ] = "yellow";
		colorNames[ 8 ] = "obstacle";
		colorNames[ 7 ] = "nexus";
		colorNames[ 4 ] = "halo";
		colorNames[ 5 ] = "ring";
		colorNames[ 6 ] = "void";

		tagNames = new string[6];
		tagNames[ 0 ] = "none";
		tagNames[ 1 ] = "goal";
		tagNames[ 2 ] = "holy";
		tagNames[ 3 ] = "shadow";
		tagNames[ 4 ] = "bomb";
		tagNames[ 5 ] = "cross";
	}

	public Sprite GetSprite(string key) {
		// The dictionary indexer throws KeyNotFoundException when no sprite has this name,
		// including the "exception" fallback itself.
		return table[key];
	}

	public Sprite GetSprite(Power power) {
		Sprite s = null;
		string key;
		if(power.Kind == TriggerResult.Kinds.Bomb)
			key = "decal_bomb_0";
		else if(power.Kind == TriggerResult.Kinds.Cross)
			key = "decal_cross_0";
		else if(power.Kind == TriggerResult.Kinds.Nexus)
			key = "decal_nexus_0";
		else
			key = "exception";
		if(!table.TryGetValue(key, out s))
			s = GetSprite("exception");
		return s;
	}

	public Sprite GetDecal(Cell cell) {
		Sprite s = null;
		string key = "decal_" + cell.HitPoint;
		if(!table.TryGetValue(key, out s))
			s = GetSprite("exception");
		return s;
	}

	public Sprite GetSprite(Cell cell) {
		Sprite s = null;
		if(cell.HitPoint == 0) {
			s = null; //disappear
		}
		else if(cell.Color == Cell.Colors.Nexus) {
			s = GetSprite("nexus");
		} else {
			// Only obstacles vary by hit points and every other color uses 1, so a blue holy cell
			// with 3 HP maps to "blue_holy_1" while an obstacle tagged none with 2 HP maps to
			// "obstacle_none_2".
			var hit = cell.Color == Cell.Colors.Obstacle
				? cell.HitPoint
				: (byte)1;
			var key = colorNames[(byte)cell.Color] + "_" + tagNames[(byte)cell.Tag] + "_" + hit; //e.g. red_goal_1
			if(!table.TryGetValue(key, out s))
				s = GetSprite("exception");
		}
		return s;
	}
}

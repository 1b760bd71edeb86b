using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The block sprites asset that BlockSprites indexes by sprite name.
/// </summary>
public class SpriteCollection : ScriptableObject
{
    public List<Sprite> List = new List<Sprite>();
}

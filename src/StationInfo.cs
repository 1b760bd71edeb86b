/*
 * Pairs a station name with its world position for the Hero's jump.
 */
using UnityEngine;

public class StationInfo
{
    public string Name;
    public Vector3 Position;
}

/*
 * Marker attribute with no members, deriving from Unity's PropertyAttribute.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {

}

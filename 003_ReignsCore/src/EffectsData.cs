/*
 * An empty asset type that only adds a create-menu entry for effects data.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/Effects Data")]
public class EffectsData : ScriptableObject
{
}

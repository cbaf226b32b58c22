/*
 * Stores, for each background entry, a set of sprite images and a label hidden from the inspector.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Background Data")]
public class BackgroundData : ScriptableObject
{
	public BackgroundSprites[] backgrounds;
}

[Serializable]
public class BackgroundSprites
{
	[HideInInspector]
	public string label;
	public UnityEngine.Sprite[] images;
}

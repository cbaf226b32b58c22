/*
 * Stores bearer data as parallel serialized arrays, each indexed by the integer value of
 * BearerType, and exposes them through read-only properties. The trait lists drive two lookups.
 * One filters bearers by a trait. The other chooses between a generated name and a localised title
 * for a bearer.
 */
using System;
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Bearer Data")]
public class BearerData : ScriptableObject
{
	[Serializable]
	public class TraitList
	{
		public List<TraitType> Traits = new List<TraitType>();
	}

	[Serializable]
	public class BearerVisual
	{
		public string Sprite;

		public Color BackgroundColour;

		public Sprite DefaultBody;

		public Sprite DefaultEye;

		public Sprite DefaultBlink;

		public Sprite[] SpriteVariation;

		public Sprite[] EyeVariation;

		public Sprite[] BlinkVariation;
	}

	[SerializeField]
	private string[] m_Names;

	[SerializeField]
	private string[] m_Descriptions;

	[SerializeField]
	private string[] m_Voices;

	[SerializeField]
	private TraitList[] m_Traits;

	[SerializeField]
	private BearerVisual[] m_BearerVisuals;

	[SerializeField]
	private bool[] m_DefaultBearers;

	public string[] Names => m_Names;

	public string[] Descriptions => m_Descriptions;

	public string[] Voices => m_Voices;

	public TraitList[] Traits => m_Traits;

	public BearerVisual[] BearerVisuals => m_BearerVisuals;

	public bool[] DefaultBearers => m_DefaultBearers;

	/// <summary>
	/// Lazily yields the ids 0 to ReignsConstants.bearerCount - 1 whose trait list contains the
	/// trait, so m_Traits must have at least that many entries.
	/// </summary>
	public IEnumerable<BearerType> GetBearersByTrait(TraitType traitType)
	{
		for (int bearerID = 0; bearerID < ReignsConstants.bearerCount; bearerID++)
		{
			if (m_Traits[bearerID].Traits.Contains(traitType))
			{
				yield return (BearerType)bearerID;
			}
		}
	}

	public string GetBearerNameOrTitle(BearerType bearerID, int languageID)
	{
		// A bearer with the PROCEEDURAL trait gets a name built from its stored name entry and its
		// id, and that result is indexed by languageID.
		if (m_Traits[(int)bearerID].Traits.Contains(TraitType.PROCEEDURAL))
		{
			return NameUtil.GenerateName(m_Names[(int)bearerID], (int)bearerID)[languageID];
		}
		// Any other bearer uses the title from its localised BearerLoc entry.
		BearerLoc bearerLoc = LocalisationUtil.LocalisationManager.GetBearerLoc((int)bearerID);
		return bearerLoc.GetTitle();
	}
}

/*
 * Stores the credits as an ordered list of sections, each a role with its names, and hands them
 * out by index.
 */
using System;
using System.Collections.Generic;
using Scaffold;
using UnityEngine;

[CreateAssetMenu(menuName = "Reigns/New Credit Data")]
public class CreditsData : ScriptableObject
{
	[Serializable]
	private struct CreditSection
	{
		public string Role;

		public string[] Names;
	}

	[SerializeField]
	private List<CreditSection> m_Credits = new List<CreditSection>();

	public int NumItems => m_Credits.Count;

	/// <summary>
	/// Returns false with both outputs null when the list is null or the index is outside 0 to
	/// Count - 1. Otherwise it returns the section's role and its names array reference.
	/// </summary>
	public bool TryGetCredit(int index, out string role, out string[] names)
	{
		if (m_Credits == null || index < 0 || index >= m_Credits.Count)
		{
			role = null;
			names = null;
			return false;
		}
		CreditSection creditSection = m_Credits[index];
		role = creditSection.Role;
		names = creditSection.Names;
		return true;
	}
}

/*
 * Asset type that holds a list of test deeds, created from the Reigns asset menu.
 */
using Scaffold.UI;
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	[CreateAssetMenu(menuName = "Reigns/StartSelectionTestData")]
	public class StartSelectionTestData : ScriptableObject
	{
		public TestDeed[] testDeeds;
	}
}

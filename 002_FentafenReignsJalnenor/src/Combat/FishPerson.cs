/*
 * Monster that adds nothing to the behaviour of its Monster base.
 */
using UnityEngine;
using Fentafen.Reigns.Jalnenor.Combat;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class FishPerson : Monster
	{
	}
}

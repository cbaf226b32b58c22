/*
 * Monster that adds nothing to the behaviour of its Monster base.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor.Combat
{
	public class Godling : Monster
	{
		
	}
}

/*
 * A RumbleSource subtype that adds no behaviour of its own; other components require or look up
 * this type.
 */
using UnityEngine;

namespace Dandara.Rumble
{
	public class RumbleSourceConstant : RumbleSource
	{}
}

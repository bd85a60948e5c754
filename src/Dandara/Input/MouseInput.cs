/*
 * Component whose per-frame Update has an empty body.
 */
using UnityEngine;
using Rewired;

namespace Dandara.Input
{
	public class MouseInput : MonoBehaviour 
	{
		void Update () 
		{
		}
	}
}

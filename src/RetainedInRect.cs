/*
 * Exposes a rectangle as an inspector-editable field on a MonoBehaviour.
 */
using UnityEngine;

public class RetainedInRect : MonoBehaviour
{
	public Rect rectangle;
	
	private void LateUpdate () 
	{
	    
	}
}

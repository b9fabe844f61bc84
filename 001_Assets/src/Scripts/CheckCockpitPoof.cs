/*
 * Tracks, through trigger callbacks, whether anything overlaps this trigger and which named wing
 * or tail parts are overlapping. OnTriggerStay sets the flags on each physics step while a
 * collider stays inside, and OnTriggerExit clears them.
 */
using UnityEngine;

public class CheckCockpitPoof : MonoBehaviour
{
	public bool isPartInCockpit;

	public bool isLeftWing;

	public bool isRightWing;

	public bool isTailHL;

	public bool isTailHR;

	public bool isTailV;

	private void OnTriggerStay(Collider other)
	{
		isPartInCockpit = true;
		// Names are compared exactly and case-sensitively, so a renamed part no longer sets its
		// flag.
		if (other.gameObject.name.Equals("左机翼"))
		{
			isLeftWing = true;
		}
		if (other.gameObject.name.Equals("右机翼"))
		{
			isRightWing = true;
		}
		if (other.gameObject.name.Equals("左尾翼"))
		{
			isTailHL = true;
		}
		if (other.gameObject.name.Equals("右尾翼"))
		{
			isTailHR = true;
		}
		if (other.gameObject.name.Equals("垂直尾翼"))
		{
			isTailV = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		isPartInCockpit = false;
		if (other.gameObject.name.Equals("左机翼"))
		{
			isLeftWing = false;
		}
		if (other.gameObject.name.Equals("右机翼"))
		{
			isRightWing = false;
		}
		if (other.gameObject.name.Equals("左尾翼"))
		{
			isTailHL = false;
		}
		if (other.gameObject.name.Equals("右尾翼"))
		{
			isTailHR = false;
		}
		if (other.gameObject.name.Equals("垂直尾翼"))
		{
			isTailV = false;
		}
	}
}

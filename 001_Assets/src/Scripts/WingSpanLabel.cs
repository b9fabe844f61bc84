/*
 * After each frame's updates, sets local X scale to 2000 over the grandparent's X scale, then
 * moves along local Y or X by the prior X scale divided by coefficient.
 */
using UnityEngine;

public class WingSpanLabel : MonoBehaviour
{
	private Vector3 startPosition;

	public float coefficient;

	public bool isAudjCondi;

	private void Start()
	{
		startPosition = base.transform.localPosition;
	}

	private void LateUpdate()
	{
		float x = base.transform.localScale.x;
		// A grandparent X scale of 4 gives 500.
		float x2 = 2000f / base.transform.parent.parent.localScale.x;
		Vector3 localScale = base.transform.localScale;
		base.transform.localScale = new Vector3(x2, localScale.y, localScale.z);
		if (isAudjCondi)
		{
			base.transform.localPosition = new Vector3(startPosition.x, x / coefficient, startPosition.z);
		}
		else
		{
			base.transform.localPosition = new Vector3(x / coefficient, startPosition.y, startPosition.z);
		}
	}
}

/*
 * Turns the object only while the right mouse button is held, adding mouse movement to stored
 * pitch and yaw targets, clamping pitch, then easing the rotation toward them each frame.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour
{
	public float rotationSpeed = 5f;

	public float maxVerticalAngle = 90f;

	public float minVerticalAngle = -90f;

	public float lerpSpeed = 10f;

	private float targetRotationX;

	private float targetRotationY;

	private void Start()
	{
		Vector3 eulerAngles = base.transform.eulerAngles;
		// DeltaAngle maps a starting pitch of 350 to -10, so the clamp against the vertical limits
		// works.
		targetRotationX = Mathf.DeltaAngle(0f, eulerAngles.x);
		targetRotationY = eulerAngles.y;
	}

	private void Update()
	{
		if (Input.GetMouseButton(1))
		{
			float axis = 0f - Input.GetAxis("Mouse Y");
			float axis2 = Input.GetAxis("Mouse X");
			targetRotationX += axis * rotationSpeed;
			targetRotationY += axis2 * rotationSpeed;
			targetRotationX = Mathf.Clamp(targetRotationX, minVerticalAngle, maxVerticalAngle);
			Quaternion b = Quaternion.Euler(targetRotationX, targetRotationY, 0f);
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, b, lerpSpeed * Time.deltaTime);
		}
	}
}

/*
 * Orbits the camera around target with a right-mouse drag and zooms with the scroll wheel. Each
 * frame, mouse movement adds to targetRotationX/Y, with X clamped between the vertical limits. The
 * rotation then eases toward that angle, and the camera is placed curDistance units behind target
 * along its own forward axis. Input is ignored while the chat panel is open with its toggle on,
 * and, when tips is assigned, also while tips is showing.
 */
using UnityEngine;

public class CameraRotateAround : MonoBehaviour
{
	public Transform target;

	public float rotationSpeed = 5f;

	public float maxVerticalAngle = 90f;

	public float minVerticalAngle = -90f;

	public float lerpSpeed = 200f;

	public float zoomValue;

	public float curDistance = 15f;

	public float minDistance = 10f;

	public float maxDistance = 20f;

	public float targetRotationX = 13.75f;

	public float targetRotationY = -88.25f;

	public GameObject AIChat;

	public GameObject tips;

	private void Start()
	{
		if (target == null)
		{
			Debug.LogError("Please assign a target to the orbit camera!");
		}
	}

	private void OnEnable()
	{
		// Setting timeScale to 1 on every enable means a paused game resumes whenever this camera
		// turns on. The easing in Update uses deltaTime, which stays 0 while timeScale is 0.
		Time.timeScale = 1f;
	}

	private void Update()
	{
		if (tips != null)
		{
			if ((!AIChat.activeInHierarchy || !DialogueSmallChatPanelController.Instance.PullToggle.isOn) && !tips.activeInHierarchy)
			{
				if (Input.GetMouseButton(1))
				{
					float axis = 0f - Input.GetAxis("Mouse Y");
					float axis2 = Input.GetAxis("Mouse X");
					targetRotationX += axis * rotationSpeed;
					targetRotationY += axis2 * rotationSpeed;
					targetRotationX = Mathf.Clamp(targetRotationX, minVerticalAngle, maxVerticalAngle);
					Quaternion b = Quaternion.Euler(targetRotationX, targetRotationY, 0f);
					// With lerpSpeed 200 and a frame of about 0.016 s, t is about 3.2.
					// Quaternion.Lerp clamps t to 1, so the rotation reaches the target in one
					// frame.
					base.transform.rotation = Quaternion.Lerp(base.transform.rotation, b, lerpSpeed * Time.deltaTime);
				}
				zoomValue = Input.GetAxis("Mouse ScrollWheel") * lerpSpeed;
				// Example: a scroll of 0.1 gives zoomValue 20. At curDistance 15 the goal is 15 −
				// 20×15 = −285, which is clamped to 10, and curDistance then moves toward 10.
				float num = curDistance - zoomValue * Mathf.Abs(curDistance);
				num = Mathf.Clamp(num, minDistance, maxDistance);
				curDistance = Mathf.Lerp(curDistance, num, Time.deltaTime * 30f);
				base.transform.position = target.position - base.transform.forward * curDistance;
			}
		}
		else if (!AIChat.activeInHierarchy || !DialogueSmallChatPanelController.Instance.PullToggle.isOn)
		{
			if (Input.GetMouseButton(1))
			{
				float axis3 = 0f - Input.GetAxis("Mouse Y");
				float axis4 = Input.GetAxis("Mouse X");
				targetRotationX += axis3 * rotationSpeed;
				targetRotationY += axis4 * rotationSpeed;
				targetRotationX = Mathf.Clamp(targetRotationX, minVerticalAngle, maxVerticalAngle);
				Quaternion b2 = Quaternion.Euler(targetRotationX, targetRotationY, 0f);
				base.transform.rotation = Quaternion.Lerp(base.transform.rotation, b2, lerpSpeed * Time.deltaTime);
			}
			zoomValue = Input.GetAxis("Mouse ScrollWheel") * lerpSpeed;
			float num2 = curDistance - zoomValue * Mathf.Abs(curDistance);
			num2 = Mathf.Clamp(num2, minDistance, maxDistance);
			curDistance = Mathf.Lerp(curDistance, num2, Time.deltaTime * 30f);
			base.transform.position = target.position - base.transform.forward * curDistance;
		}
	}
}

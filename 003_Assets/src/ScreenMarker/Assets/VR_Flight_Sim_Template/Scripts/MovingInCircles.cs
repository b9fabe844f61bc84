using UnityEngine;

public class MovingInCircles : MonoBehaviour
{
	public float speed = 40f;
	public GameObject pivot;
	public bool clockwise = false;
	public bool oscillate = false;
	float t = 0;
	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		t += Time.deltaTime;
		if (oscillate)
			transform.position = new Vector3(transform.position.x, transform.position.y + Mathf.Sin(t) * 0.015f, transform.position.z);
		if (pivot == null)
			return;
		if (clockwise)
			transform.RotateAround(pivot.transform.position, Vector3.up, (speed) * Time.deltaTime);
		else
			transform.RotateAround(pivot.transform.position, Vector3.up, -(speed) * Time.deltaTime);
	}
}

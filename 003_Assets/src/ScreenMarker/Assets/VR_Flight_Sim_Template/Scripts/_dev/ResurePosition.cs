/*
 * Places this object at the cockpit target for the aircraft chosen by Information.aircraftIndex,
 * then offsets its first child according to the body's scale. Start and Update are empty, so this
 * happens only when DelayStart is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResurePosition : MonoBehaviour
{
	public List<GameObject> cockPitTargetObjList = new List<GameObject>();
	public List<GameObject> jiShenObjList = new List<GameObject>();
	public List<Vector3> vector3List = new List<Vector3>();
	void Start()
	{
	}

	public void DelayStart()
	{
		print("DelayStart:" + cockPitTargetObjList[Information.aircraftIndex].transform.position.ToString() + "---" + cockPitTargetObjList[Information.aircraftIndex].transform.localPosition.ToString());
		transform.position = cockPitTargetObjList[Information.aircraftIndex].transform.position;

		// All three lists are read at the same index. Example: a body y scale of 1.3 and a list y
		// of 0.2 give (1.3 − 1) / 0.6 × 0.2 = 0.1, and a scale of 1 gives no offset.
		transform.GetChild(0).localPosition = 
			new Vector3(0, (jiShenObjList[Information.aircraftIndex].transform.localScale.y - 1) / 0.6f * vector3List[Information.aircraftIndex].y,
			 (jiShenObjList[Information.aircraftIndex].transform.localScale.z - 1) / 0.6f * vector3List[Information.aircraftIndex].z);
		print("DelayStart:transform.GetChild(0).localPosition:" + transform.GetChild(0).localPosition.ToString());
	}
	// Update is called once per frame
	void Update()
	{

	}
}

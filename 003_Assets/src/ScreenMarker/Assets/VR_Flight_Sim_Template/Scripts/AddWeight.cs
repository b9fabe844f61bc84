/*
 * Sizes a box collider under an aircraft part so that it stands for added trim weight. Start takes
 * a reference volume from the grandparent's name and caches the parent as the part to measure.
 * FixedUpdate waits 0.4 s and then, only once, measures the parent's world box volume from its
 * mesh bounds and scale. It then either disables the collider or raises the collider's height by
 * the excess over the reference. GetWeight converts a collider's size into a weight.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AddWeight : MonoBehaviour
{
	private float tailArea;
	private float standardVomule;
	public float heightCoef = 0.8f;
	Transform target;
	public float startHeight;
	private BoxCollider collider;
	public float weight;
	private float tailVolume = 0;
	private float addweightTime;
	private bool isAddweight = false;
	// Start is called before the first frame update
	void Start()
	{
		// If the grandparent name matches none of these four, standardVomule stays 0, so any
		// measured volume enables the collider.
		if (this.transform.parent.parent.name == "CJ-6")
		{
			standardVomule = 0.123f;
		}
		else if (this.transform.parent.parent.name == "P51")
		{
			standardVomule = 0.147f;
		}
		else if (this.transform.parent.parent.name == "BF109")
		{
			standardVomule = 0.169f;
		}
		else if (this.transform.parent.parent.name == "Huixing")
		{
			standardVomule = 0.067f;
		}
		target = this.transform.parent;
		collider = GetComponent<BoxCollider>();
		startHeight = collider.size.y;
	}

	void FixedUpdate()
	{

		addweightTime += Time.fixedDeltaTime;
		//飞机初始化时需要等待一段时间在计算加重块,否则会导致飞机位置错误。
		if (addweightTime > 0.4f && !isAddweight)
		{
			isAddweight = true;
			Vector3 tailHight = target.GetComponent<MeshFilter>().mesh.bounds.size;
			float xvalue = tailHight.x * target.transform.lossyScale.x;
			float yvalue = tailHight.y * target.transform.lossyScale.y;
			float zvalue = tailHight.z * target.transform.lossyScale.z;
			if (target.name.Equals("左机翼") || target.name.Equals("右机翼") || target.name.Equals("左尾翼") || target.name.Equals("右尾翼"))
			{
				if (target.GetChild(1) != null)
				{
					// For the four named parts, height and depth come from the mesh of child 1's
					// first child, while width still comes from the part's own mesh.
					Vector3 tailHight1 = target.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
					yvalue = tailHight1.y * target.transform.lossyScale.y;
					zvalue = tailHight1.z * target.transform.lossyScale.z;
				}
			}
			// Values are rounded by passing through a formatted string, so 0.456 with "0.00"
			// becomes 0.46; zvalue is parsed without rounding.
			tailArea = float.Parse(xvalue.ToString("0.00")) * float.Parse(zvalue.ToString());
			tailVolume = float.Parse(xvalue.ToString("0.00")) * float.Parse(zvalue.ToString()) * float.Parse(yvalue.ToString("0.00"));
			if (tailVolume >= standardVomule)
			{
				collider.enabled = true;
				collider.center = new Vector3(float.Parse(collider.center.x.ToString("0.000")),
				   float.Parse(collider.center.y.ToString("0.000")), float.Parse(collider.center.z.ToString("0.000")));
				// Example: x 0.5, z 0.4 and y 0.7 give a volume of 0.14. Against 0.123, the height
				// is (0.017×0.8+0.14)/0.2 = 0.768 at a y scale of 1. Dividing by the lossy y scale
				// turns that world height into the collider's local size.
				float yy = ((tailVolume - standardVomule) * heightCoef + tailVolume) / (xvalue * zvalue) / target.transform.lossyScale.y;
				collider.size = new Vector3(float.Parse(collider.size.x.ToString("0.000")),
				  float.Parse(yy.ToString("0.000")), float.Parse(collider.size.z.ToString("0.000")));

			}
			else
			{
				collider.enabled = false;
			}
		}
	}

	/// <summary>
	/// 所加配平块重量 L/（M*M*M）*60.16
	/// </summary>
	/// <param name="collider"></param>
	/// <returns>单位：g</returns>
	public float GetWeight(BoxCollider collider)
	{
		return float.Parse(collider.size.x.ToString("0.00")) * float.Parse(collider.size.y.ToString("0.00"))
			* float.Parse(collider.size.z.ToString("0.00")) * 60.16f;
	}
}

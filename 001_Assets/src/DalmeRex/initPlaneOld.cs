/*
 * Applies a saved plane layout and derives flight values from it. For each module part (body, two
 * wings, two horizontal tails, vertical tail) whose index in _PlaneData.moduleIndex is not
 * negative, the saved transform is copied onto the live part, onto its copy when
 * planeProtoTypesCopy exists, and onto the matching printObj piece, where minimum scales are also
 * forced. Every prototype then gets new box colliders, from which each AeroSurface's aspect ratio
 * and chord are computed. The selected modules' surface areas are summed into fields and
 * AircraftPhysics statics, and a span-to-area ratio and coefficient are written to two text
 * fields.
 */
using TMPro;
using UnityEngine;

public partial class InitPlaneOld : MonoBehaviour
{
	/// <summary>
	/// Reads _PlaneData, planeProtoTypes and the part references, and writes area, coefficient and
	/// wheel fields. It adds new BoxCollider components on every run, so each call leaves more
	/// colliders on the prototypes.
	/// </summary>
	private void CheckAndAdjustData()
	{
		// num stays 0, so every copied localPosition keeps its saved y. It is added to all six
		// parts and their copies, which keeps them aligned if it ever changes.
		float num = 0f;
		// An index of -1 or lower means the part is not selected, so its transforms and print
		// piece are left as they are.
		if (_PlaneData.moduleIndex.BodyIndex > -1)
		{
			// Position, rotation and scale are copied one field at a time from the saved body
			// data.
			PlaneBody.transform.localPosition = new Vector3(_PlaneData.PlaneBody.localPosition.x, _PlaneData.PlaneBody.localPosition.y + num, _PlaneData.PlaneBody.localPosition.z);
			PlaneBody.transform.localRotation = _PlaneData.PlaneBody.localRotation;
			PlaneBody.transform.localScale = _PlaneData.PlaneBody.localScale;
			// The copy set is only moved when planeProtoTypesCopy exists, but PlaneBodyCopy itself
			// is then used without a null check.
			if (planeProtoTypesCopy != null)
			{
				PlaneBodyCopy.transform.localPosition = new Vector3(_PlaneData.PlaneBody.localPosition.x, _PlaneData.PlaneBody.localPosition.y + num, _PlaneData.PlaneBody.localPosition.z);
				PlaneBodyCopy.transform.localRotation = _PlaneData.PlaneBody.localRotation;
				PlaneBodyCopy.transform.localScale = _PlaneData.PlaneBody.localScale;
			}
			// printObj holds one child per module index. Under each child, grandchild 0 is the
			// body, 1 the left wing, 2 the right wing, 3 and 4 the left and right horizontal
			// tails, and 5 the vertical tail. Each part picks its child by its own index, so a
			// print can combine pieces from different modules.
			if (printObj != null)
			{
				// The print piece is switched on before its transform is copied from the live
				// part, so it takes the values just applied above, not the raw saved data.
				printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.SetActive(value: true);
				printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localPosition = PlaneBody.transform.localPosition;
				printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localRotation = PlaneBody.transform.localRotation;
				printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localScale = PlaneBody.transform.localScale;
			}
		}
		// Same copy steps as the body, using LeftWing data and print grandchild 1.
		if (_PlaneData.moduleIndex.LeftWingIndex > -1)
		{
			LeftWing.transform.localPosition = new Vector3(_PlaneData.LeftWing.localPosition.x, _PlaneData.LeftWing.localPosition.y + num, _PlaneData.LeftWing.localPosition.z);
			LeftWing.transform.localRotation = _PlaneData.LeftWing.localRotation;
			LeftWing.transform.localScale = _PlaneData.LeftWing.localScale;
			if (planeProtoTypesCopy != null)
			{
				LeftWingCopy.transform.localPosition = new Vector3(_PlaneData.LeftWing.localPosition.x, _PlaneData.LeftWing.localPosition.y + num, _PlaneData.LeftWing.localPosition.z);
				LeftWingCopy.transform.localRotation = _PlaneData.LeftWing.localRotation;
				LeftWingCopy.transform.localScale = _PlaneData.LeftWing.localScale;
			}
			if (printObj != null)
			{
				// The print child needs an index within printObj's child count, or GetChild
				// throws.
				printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.SetActive(value: true);
				printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localPosition = LeftWing.transform.localPosition;
				printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localRotation = LeftWing.transform.localRotation;
				printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale = LeftWing.transform.localScale;
				// Only left wing modules 0, 1 and 2 get a minimum print thickness. For example, a
				// copied scale.y of 1.2 becomes 2 while x and z stay the same, and 2.5 is left
				// unchanged. Other indices keep the copied scale.
				switch (_PlaneData.moduleIndex.LeftWingIndex)
				{
				case 0:
				case 1:
				case 2:
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale.y < 2f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale.z);
					}
					break;
				}
			}
		}
		// Mirrors the left wing branch, using RightWing data and print grandchild 2, with the same
		// minimum of 2 on scale.y for modules 0 to 2.
		if (_PlaneData.moduleIndex.RightWingIndex > -1)
		{
			RightWing.transform.localPosition = new Vector3(_PlaneData.RightWing.localPosition.x, _PlaneData.RightWing.localPosition.y + num, _PlaneData.RightWing.localPosition.z);
			RightWing.transform.localRotation = _PlaneData.RightWing.localRotation;
			RightWing.transform.localScale = _PlaneData.RightWing.localScale;
			if (planeProtoTypesCopy != null)
			{
				RightWingCopy.transform.localPosition = new Vector3(_PlaneData.RightWing.localPosition.x, _PlaneData.RightWing.localPosition.y + num, _PlaneData.RightWing.localPosition.z);
				RightWingCopy.transform.localRotation = _PlaneData.RightWing.localRotation;
				RightWingCopy.transform.localScale = _PlaneData.RightWing.localScale;
			}
			if (printObj != null)
			{
				printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.SetActive(value: true);
				printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localPosition = RightWing.transform.localPosition;
				printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localRotation = RightWing.transform.localRotation;
				printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale = RightWing.transform.localScale;
				// The switch has no default, so right wing modules 3 and above keep the copied
				// print scale.
				switch (_PlaneData.moduleIndex.RightWingIndex)
				{
				case 0:
				case 1:
				case 2:
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale.y < 2f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale.z);
					}
					break;
				}
			}
		}
		// Horizontal left tail, using print grandchild 3. Unlike the wings, every module index
		// gets a minimum scale.y.
		if (_PlaneData.moduleIndex.TailHLIndex > -1)
		{
			Tail_H_L.transform.localPosition = new Vector3(_PlaneData.Tail_H_L.localPosition.x, _PlaneData.Tail_H_L.localPosition.y + num, _PlaneData.Tail_H_L.localPosition.z);
			Tail_H_L.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
			Tail_H_L.transform.localScale = _PlaneData.Tail_H_L.localScale;
			if (planeProtoTypesCopy != null)
			{
				Tail_H_LCopy.transform.localPosition = new Vector3(_PlaneData.Tail_H_L.localPosition.x, _PlaneData.Tail_H_L.localPosition.y + num, _PlaneData.Tail_H_L.localPosition.z);
				Tail_H_LCopy.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
				Tail_H_LCopy.transform.localScale = _PlaneData.Tail_H_L.localScale;
			}
			if (printObj != null)
			{
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.SetActive(value: true);
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localPosition = Tail_H_L.transform.localPosition;
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localRotation = Tail_H_L.transform.localRotation;
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = Tail_H_L.transform.localScale;
				// Modules 0 and 1 and any index above 2 are raised to a y scale of at least 2.
				// Module 2 is raised to at least 3, so a y of 2.4 becomes 3 for that module.
				if (_PlaneData.moduleIndex.TailHLIndex == 0)
				{
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 2f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
					}
				}
				else if (_PlaneData.moduleIndex.TailHLIndex == 1)
				{
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 2f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
					}
				}
				else if (_PlaneData.moduleIndex.TailHLIndex == 2)
				{
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 3f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 3f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
					}
				}
				else if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 2f)
				{
					printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
				}
			}
		}
		// Horizontal right tail, using print grandchild 4, with the same minimums as the left
		// tail: 3 for module 2 and 2 for the others.
		if (_PlaneData.moduleIndex.TailHRIndex > -1)
		{
			Tail_H_R.transform.localPosition = new Vector3(_PlaneData.Tail_H_R.localPosition.x, _PlaneData.Tail_H_R.localPosition.y + num, _PlaneData.Tail_H_R.localPosition.z);
			Tail_H_R.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
			Tail_H_R.transform.localScale = _PlaneData.Tail_H_R.localScale;
			if (planeProtoTypesCopy != null)
			{
				Tail_H_RCopy.transform.localPosition = new Vector3(_PlaneData.Tail_H_R.localPosition.x, _PlaneData.Tail_H_R.localPosition.y + num, _PlaneData.Tail_H_R.localPosition.z);
				Tail_H_RCopy.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
				Tail_H_RCopy.transform.localScale = _PlaneData.Tail_H_R.localScale;
			}
			if (printObj != null)
			{
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.SetActive(value: true);
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localPosition = Tail_H_R.transform.localPosition;
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localRotation = Tail_H_R.transform.localRotation;
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = Tail_H_R.transform.localScale;
				if (_PlaneData.moduleIndex.TailHRIndex == 0)
				{
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 2f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
					}
				}
				else if (_PlaneData.moduleIndex.TailHRIndex == 1)
				{
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 2f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
					}
				}
				else if (_PlaneData.moduleIndex.TailHRIndex == 2)
				{
					if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 3f)
					{
						printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 3f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
					}
				}
				else if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 2f)
				{
					printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
				}
			}
		}
		// Vertical tail, using print grandchild 5. This part is checked on its x scale rather than
		// y.
		if (_PlaneData.moduleIndex.TailVIndex > -1)
		{
			Tail_V.transform.localPosition = new Vector3(_PlaneData.Tail_V.localPosition.x, _PlaneData.Tail_V.localPosition.y + num, _PlaneData.Tail_V.localPosition.z);
			Tail_V.transform.localRotation = _PlaneData.Tail_V.localRotation;
			Tail_V.transform.localScale = _PlaneData.Tail_V.localScale;
			if (planeProtoTypesCopy != null)
			{
				Tail_VCopy.transform.localPosition = new Vector3(_PlaneData.Tail_V.localPosition.x, _PlaneData.Tail_V.localPosition.y + num, _PlaneData.Tail_V.localPosition.z);
				Tail_VCopy.transform.localRotation = _PlaneData.Tail_V.localRotation;
				Tail_VCopy.transform.localScale = _PlaneData.Tail_V.localScale;
			}
			if (printObj != null)
			{
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.SetActive(value: true);
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localPosition = Tail_V.transform.localPosition;
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localRotation = Tail_V.transform.localRotation;
				printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = Tail_V.transform.localScale;
				// A print scale.x below 1 is set to 2, not to 1. So 0.8 becomes 2, while 1.0 and
				// 1.5 stay as they are.
				if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.x < 1f)
				{
					printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = new Vector3(2f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.y, printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.z);
				}
			}
		}
		// Runs over every prototype, not only the selected modules. Each iteration sets up
		// colliders and surface values for all parts of prototype i. Areas and totals are only
		// taken where a moduleIndex field equals i.
		for (int i = 0; i < planeProtoTypes.Count; i++)
		{
			// Every prototype body hides its first child and enables all of its capsule colliders.
			planeProtoTypes[i].PlaneBody.GetChild(0).gameObject.SetActive(value: false);
			CapsuleCollider[] components = planeProtoTypes[i].PlaneBody.transform.GetComponents<CapsuleCollider>();
			foreach (CapsuleCollider capsuleCollider in components)
			{
				capsuleCollider.enabled = true;
			}
			// A fresh collider is passed to AircraftColliderDefaults.Apply with the prototype name
			// and a part key. The aspect ratio and chord lines below read the collider's size
			// after that call, so the order matters.
			BoxCollider boxCollider = planeProtoTypes[i].LeftWing.gameObject.AddComponent<BoxCollider>();
			AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "LeftWing", boxCollider);
			// Aileron aspect ratio is scaled span over chord, divided by 2.1 and multiplied by
			// 1.1, then divided by the z scale and rounded to two places. With size.x 4, size.z 1
			// and unit scale, this gives 4 / 2.1 × 1.1 = 2.0952, which becomes 2.1. The chord is z
			// size times z scale over chordFact.
			planeProtoTypes[i].LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>().Config.aspectRatio = (float)System.Math.Round(boxCollider.size.x * planeProtoTypes[i].LeftWing.transform.localScale.x / boxCollider.size.z / 2.1f * 1.1f / planeProtoTypes[i].LeftWing.transform.localScale.z, 2);
			planeProtoTypes[i].LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>().Config.chord = (float)System.Math.Round(boxCollider.size.z * planeProtoTypes[i].LeftWing.transform.localScale.z / chordFact, 2);
			// The flap uses the same formula without the 1.1 factor, so the same example gives 4 /
			// 2.1 = 1.9048, which rounds to 1.9.
			planeProtoTypes[i].LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>().Config.aspectRatio = (float)System.Math.Round(boxCollider.size.x * planeProtoTypes[i].LeftWing.transform.localScale.x / boxCollider.size.z / 2.1f * 1f / planeProtoTypes[i].LeftWing.transform.localScale.z, 2);
			planeProtoTypes[i].LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>().Config.chord = (float)System.Math.Round(boxCollider.size.z * planeProtoTypes[i].LeftWing.transform.localScale.z / chordFact, 2);
			// Only the selected left wing module sets totalAspectRatioL, as the aileron value plus
			// the flap value. The example above gives 2.1 + 1.9 = 4.0.
			if (_PlaneData.moduleIndex.LeftWingIndex == i) totalAspectRatioL = planeProtoTypes[i].LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>().Config.aspectRatio + planeProtoTypes[i].LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>().Config.aspectRatio;
			BoxCollider boxCollider2 = planeProtoTypes[i].RightWing.gameObject.AddComponent<BoxCollider>();
			AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "RightWing", boxCollider2);
			// For the selected right wing only, if isBalaceWing() returns true and both wings
			// share one module, the right collider is set as a mirror of the left one. Otherwise
			// isWingBalace is cleared.
			if (_PlaneData.moduleIndex.RightWingIndex == i)
			{
				if (isBalaceWing() && _PlaneData.moduleIndex.RightWingIndex == _PlaneData.moduleIndex.LeftWingIndex)
				{
					// The mirror flips only the x of the center and copies the size. A left center
					// of (1.5, 0, 0.2) gives a right center of (-1.5, 0, 0.2). This runs before
					// the right surfaces read boxCollider2, so they get the mirrored size.
					boxCollider2.center = new Vector3(0f - boxCollider.center.x, boxCollider.center.y, boxCollider.center.z);
					boxCollider2.size = boxCollider.size;
					isWingBalace = true;
				}
				else
				{
					isWingBalace = false;
				}
			}
			// Right aileron and flap use the same formulas as the left ones, applied to
			// boxCollider2 after any mirroring.
			planeProtoTypes[i].RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>().Config.aspectRatio = (float)System.Math.Round(boxCollider2.size.x * planeProtoTypes[i].RightWing.transform.localScale.x / boxCollider2.size.z / 2.1f * 1.1f / planeProtoTypes[i].RightWing.transform.localScale.z, 2);
			planeProtoTypes[i].RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>().Config.chord = (float)System.Math.Round(boxCollider2.size.z * planeProtoTypes[i].RightWing.transform.localScale.z / chordFact, 2);
			planeProtoTypes[i].RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>().Config.aspectRatio = (float)System.Math.Round(boxCollider2.size.x * planeProtoTypes[i].RightWing.transform.localScale.x / boxCollider2.size.z / 2.1f * 1f / planeProtoTypes[i].RightWing.transform.localScale.z, 2);
			planeProtoTypes[i].RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>().Config.chord = (float)System.Math.Round(boxCollider2.size.z * planeProtoTypes[i].RightWing.transform.localScale.z / chordFact, 2);
			if (_PlaneData.moduleIndex.RightWingIndex == i) totalAspectRatioR = planeProtoTypes[i].RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>().Config.aspectRatio + planeProtoTypes[i].RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>().Config.aspectRatio;
			// Tail aspect ratio is plain scaled span over scaled chord, with no 2.1 or 1.1 factor.
			// Size.x 2 and size.z 0.5 at unit scale gives 4.00.
			BoxCollider boxCollider3 = planeProtoTypes[i].Tail_H_L.gameObject.AddComponent<BoxCollider>();
			AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "Tail_H_L", boxCollider3);
			planeProtoTypes[i].Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>().Config.aspectRatio = (float)System.Math.Round(boxCollider3.size.x * planeProtoTypes[i].Tail_H_L.transform.localScale.x / (boxCollider3.size.z * planeProtoTypes[i].Tail_H_L.localScale.z), 2);
			planeProtoTypes[i].Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>().Config.chord = (float)System.Math.Round(boxCollider3.size.z * planeProtoTypes[i].Tail_H_L.localScale.z / chordFact, 2);
			// Planform areas use world size. The part's own mesh x-extent times lossyScale.x is
			// multiplied by the z-extent of the mesh at child 1, child 0, times the part's
			// lossyScale.z. Only the selected module's value is stored.
			if (_PlaneData.moduleIndex.TailHLIndex == i)
			{
				planeTailAreaL = planeProtoTypes[i].Tail_H_L.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].Tail_H_L.transform.lossyScale.x * planeProtoTypes[i].Tail_H_L.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * planeProtoTypes[i].Tail_H_L.transform.lossyScale.z;
			}
			BoxCollider boxCollider4 = planeProtoTypes[i].Tail_H_R.gameObject.AddComponent<BoxCollider>();
			AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "Tail_H_R", boxCollider4);
			// The right tail collider is mirrored from the left tail under the same rule as the
			// wings: it must be the selected module, isBalaceTail() must return true, and both
			// tails must share one module. No balance flag is set for tails.
			if (_PlaneData.moduleIndex.TailHRIndex == i && isBalaceTail() && _PlaneData.moduleIndex.TailHRIndex == _PlaneData.moduleIndex.TailHLIndex)
			{
				boxCollider4.center = new Vector3(0f - boxCollider3.center.x, boxCollider3.center.y, boxCollider3.center.z);
				boxCollider4.size = boxCollider3.size;
			}
			planeProtoTypes[i].Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>().Config.aspectRatio = (float)System.Math.Round(boxCollider4.size.x * planeProtoTypes[i].Tail_H_R.transform.localScale.x / (boxCollider4.size.z * planeProtoTypes[i].Tail_H_R.transform.localScale.z), 2);
			planeProtoTypes[i].Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>().Config.chord = (float)System.Math.Round(boxCollider4.size.z * planeProtoTypes[i].Tail_H_R.transform.localScale.z / chordFact, 2);
			// The vertical tail gets a collider and defaults, but no AeroSurface values or area
			// are taken from it here.
			BoxCollider boxCollider5 = planeProtoTypes[i].Tail_V.gameObject.AddComponent<BoxCollider>();
			AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "Tail_V", boxCollider5);
			// Right tail and wing areas use the same mesh-extent product as the left tail.
			if (_PlaneData.moduleIndex.TailHRIndex == i)
			{
				planeTailAreaR = planeProtoTypes[i].Tail_H_R.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].Tail_H_R.transform.lossyScale.x * planeProtoTypes[i].Tail_H_R.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * planeProtoTypes[i].Tail_H_R.transform.lossyScale.z;
			}
			if (_PlaneData.moduleIndex.LeftWingIndex == i)
			{
				planeAreaL = planeProtoTypes[i].LeftWing.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].LeftWing.transform.lossyScale.x * planeProtoTypes[i].LeftWing.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * planeProtoTypes[i].LeftWing.transform.lossyScale.z;
			}
			if (_PlaneData.moduleIndex.RightWingIndex == i)
			{
				planeAreaR = planeProtoTypes[i].RightWing.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].RightWing.transform.lossyScale.x * planeProtoTypes[i].RightWing.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * planeProtoTypes[i].RightWing.transform.lossyScale.z;
			}
			// These values depend only on BodyIndex, so every iteration assigns the same pair. A
			// BodyIndex outside 0 to 3 keeps the previous precentCoef values. If planeProtoTypes
			// is empty, climbAngleCoef is not updated.
			if (_PlaneData.moduleIndex.BodyIndex == 0)
			{
				precentCoef = precentUpCoef1;
				precentCoef1 = precentCoefa;
			}
			else if (_PlaneData.moduleIndex.BodyIndex == 1)
			{
				precentCoef = precentUpCoef2;
				precentCoef1 = precentCoefb;
			}
			else if (_PlaneData.moduleIndex.BodyIndex == 2)
			{
				precentCoef = precentUpCoef3;
				precentCoef1 = precentCoefc;
			}
			else if (_PlaneData.moduleIndex.BodyIndex == 3)
			{
				precentCoef = precentUpCoef4;
				precentCoef1 = precentCoefd;
			}
			// climbAngleCoef is half the gap between the two chosen coefficients. For example, 0.9
			// and 0.5 give 0.2.
			climbAngleCoef = (precentCoef - precentCoef1) / 2f;
		}
		// Unselected parts add whatever value their area field already held, because the loop only
		// assigns areas for matching indices.
		planeTailAreaTotal = planeTailAreaR + planeTailAreaL;
		// planeArea counts the two main wings only, rounded to two places. AircraftPhysics gets
		// per-side totals that also include each tail half.
		planeArea = (float)System.Math.Round(planeAreaL + planeAreaR, 2);
		AircraftPhysics.planeAreaL = planeAreaL + planeTailAreaL;
		AircraftPhysics.planeAreaR = planeAreaR + planeTailAreaR;
		// The selected body's AddWeight child keeps its x and y, and its local z is set to that
		// body's value from a1Addweight to a4Addweight. Other bodies are left as they were.
		if (_PlaneData.moduleIndex.BodyIndex == 0)
		{
			planeProtoTypes[0].PlaneBody.transform.Find("AddWeight").localPosition = new Vector3(planeProtoTypes[0].PlaneBody.transform.Find("AddWeight").localPosition.x, planeProtoTypes[0].PlaneBody.transform.Find("AddWeight").localPosition.y, a1Addweight);
		}
		else if (_PlaneData.moduleIndex.BodyIndex == 1)
		{
			planeProtoTypes[1].PlaneBody.transform.Find("AddWeight").localPosition = new Vector3(planeProtoTypes[1].PlaneBody.transform.Find("AddWeight").localPosition.x, planeProtoTypes[1].PlaneBody.transform.Find("AddWeight").localPosition.y, a2Addweight);
		}
		else if (_PlaneData.moduleIndex.BodyIndex == 2)
		{
			planeProtoTypes[2].PlaneBody.transform.Find("AddWeight").localPosition = new Vector3(planeProtoTypes[2].PlaneBody.transform.Find("AddWeight").localPosition.x, planeProtoTypes[2].PlaneBody.transform.Find("AddWeight").localPosition.y, a3Addweight);
		}
		else if (_PlaneData.moduleIndex.BodyIndex == 3)
		{
			planeProtoTypes[3].PlaneBody.transform.Find("AddWeight").localPosition = new Vector3(planeProtoTypes[3].PlaneBody.transform.Find("AddWeight").localPosition.x, planeProtoTypes[3].PlaneBody.transform.Find("AddWeight").localPosition.y, a4Addweight);
		}
		// Span is the sum of the x sizes from GetSize for the body and both wings, taken from the
		// live parts after their transforms were applied above.
		float x = GetSize(PlaneBody.transform).x;
		float num2 = GetSize(LeftWing.transform).x;
		float num3 = GetSize(RightWing.transform).x;
		float num4 = x + num2 + num3;
		// Wing area for this ratio is x times z from GetSize for each wing. It is computed
		// separately from the mesh-based planeArea.
		float num7 = GetSize(LeftWing.transform).x * GetSize(LeftWing.transform).z;
		float num8 = GetSize(RightWing.transform).x * GetSize(RightWing.transform).z;
		float num9 = num7 + num8;
		// Divisor and weight used when no parent name matches below: 1 and 0.05.
		float num10 = 1f;
		float num11 = 0.05f;
		// The parent object's name selects per-airframe constants. Any other name keeps the
		// defaults.
		switch (PlaneBody.transform.parent.name)
		{
		case "CJ-6":
			num10 = 3.2f;
			num11 = 0.05f;
			break;
		case "P51":
			num10 = 2.91f;
			num11 = 0.06f;
			break;
		case "BF109":
			num10 = 2.92f;
			num11 = 0.06f;
			break;
		case "Huixing":
			num10 = 3.06f;
			num11 = 0.06f;
			break;
		}
		// The ratio is span squared over wing area. Span 10 and area 20 give 5. An area of zero
		// makes the float result infinite, or NaN if span is also zero.
		AircraftPhysics.zhanxianbi = num4 * num4 / num9;
		print("展弦比：" + (num4 * num4 / num9));
		// The square root uses the ratio rounded to four decimals through a string round-trip. The
		// linear term uses it rounded to two decimals. For a ratio of 5 on "CJ-6": sqrt(5) / 3.2 =
		// 0.6988, plus 5 × 0.05 = 0.25, gives 0.9488.
		float num12 = (float)System.Math.Sqrt(double.Parse((num4 * num4 / num9).ToString("0.0000"))) / num10 + (float)System.Math.Round(num4 * num4 / num9, 2) * num11;
		// The ratio is shown to two decimals and the coefficient to four decimals.
		zhanxianbiText.text = (num4 * num4 / num9).ToString("0.00");
		zhanxianbiCoefText.text = num12.ToString("0.0000");
		// Wheel objects are looked up by child name under the selected body prototype's parent. If
		// a child is missing, Find returns null and the .gameObject access throws.
		if (_PlaneData.moduleIndex.BodyIndex > -1)
		{
			frontWheel = planeProtoTypes[_PlaneData.moduleIndex.BodyIndex].PlaneBody.transform.parent.Find("前轮").gameObject;
			leftWheel = planeProtoTypes[_PlaneData.moduleIndex.BodyIndex].PlaneBody.transform.parent.Find("左轮").gameObject;
			rightWheel = planeProtoTypes[_PlaneData.moduleIndex.BodyIndex].PlaneBody.transform.parent.Find("右轮").gameObject;
		}
	}
}

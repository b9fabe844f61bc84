/*
 * Handles left clicks by raycasting from the main camera and asking MyHangerScript on this same
 * GameObject to update the display. A hit on one of the six listed object names outlines that
 * object alone and shows its parameters. A hit on anything else clears all outlines and shows the
 * total parameters, and a miss changes nothing. CloseClick and OpenClick switch this handling off
 * and on.
 */
using UnityEngine;

public class HangerObjClick : MonoBehaviour
{
    public bool isCloseClick = false;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isCloseClick == false && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                string name = hit.transform.name;
                if (name.Equals("左机翼") || name.Equals("右机翼") ||
                    name.Equals("左尾翼") || name.Equals("右尾翼") ||
                    name.Equals("垂直尾翼") || name.Equals("机身"))
                {
                    // Clearing every outline first leaves only the newly hit object highlighted.
                    transform.GetComponent<MyHangerScript>().CloseAllOutline();
                    hit.transform.GetComponent<Outline>().enabled = true;
                    transform.GetComponent<MyHangerScript>().DisplayectParameter(hit.transform);
                    Debug.Log(name);
                }
                else
                {
                    transform.GetComponent<MyHangerScript>().CloseAllOutline();
                    transform.GetComponent<MyHangerScript>().ShowTotalParameter();
                }
            }
        }
    }

    public void OpenClick()
    {
        isCloseClick = false;
    }

    public void CloseClick()
    {
        isCloseClick = true;
    }

}

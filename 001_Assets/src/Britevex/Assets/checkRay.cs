/*
 * Every frame, casts three unbounded rays from this object's position along world +x, down and up,
 * and keeps the distance to the first hit of each. The rays are also drawn one unit long in the
 * Scene view.
 */
using UnityEngine;

public class checkRay : MonoBehaviour
{
    public RuntimeHandle.RuntimeTransformHandle rth;
    // Start is called before the first frame update
    public float disleft;
    public float disdown;
    public float disup;
    /// <summary>
    /// True only while the +x ray, named rayleft, hits something. disdown and disup have no such
    /// flag and keep their last distance when their rays miss.
    /// </summary>
    public bool rayleftEnable;
    void Start()
    {
        rayleftEnable = false;
    }

    // Update is called once per frame
    void Update()
    {
        checkRays();
    }

    void checkRays()
    {
        Vector3 rayStart = transform.position;
        Ray rayleft = new Ray(rayStart, Vector3.right);
        Ray raydown = new Ray(rayStart, Vector3.down);
        Ray rayup = new Ray(rayStart, Vector3.up);
        Debug.DrawRay(rayStart, Vector3.right, Color.blue);
        Debug.DrawRay(rayStart, Vector3.down, Color.red);
        Debug.DrawRay(rayStart, Vector3.up, Color.green);
        if (Physics.Raycast(rayleft, out RaycastHit hitLeft))
        {
            disleft = hitLeft.distance;
            rayleftEnable = true;
        }
        else
        {
            rayleftEnable = false;
        }

        if (Physics.Raycast(raydown, out RaycastHit hitdown))
        {
            disdown = hitdown.distance;
        }

        if (Physics.Raycast(rayup, out RaycastHit hitup))
        {
            disup = hitup.distance;
        }
    }
}

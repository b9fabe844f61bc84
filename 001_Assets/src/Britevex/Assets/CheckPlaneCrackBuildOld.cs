/*
 * Turns contacts between this object and named aircraft parts into a single crash on the
 * InitPlaneOld found at InitPlaneObject. Each handler looks up that object and the Aircraft
 * rigidbody by name on every event, then checks the other collider's name. 机身 crashes with
 * boomStatus 1, wing and tail parts crash with boomStatus 3, and wheels set isGearDown. Because of
 * the boomonce flag, runboom runs only for the first crash.
 */
using UnityEngine;

public class CheckPlaneCrackBuildOld : MonoBehaviour
{
    Rigidbody rb;
    InitPlaneOld initPlane;
    //是否城市碰撞模式

    public bool isCity;



    void OnTriggerEnter(Collider other)
    {
        print("碰撞:"+other.transform.name);
        rb = GameObject.Find("Aircraft").GetComponent<Rigidbody>();
        initPlane = GameObject.Find("InitPlaneObject").GetComponent<InitPlaneOld>();
        // boomonce is set before runboom and boomStatus after it, so runboom sees the earlier
        // boomStatus value.
        if (other.name.Equals("机身") && !initPlane.boomonce)
        {
            //失速炸机
            initPlane.boomonce = true;
            initPlane.unNormalStop = true;
            initPlane.runboom();
            initPlane.boomStatus = 1;
        }
        // This trigger list leaves out 垂直尾翼, which the collision lists include, so that part
        // crashes only through a collision.
        if (other.name.Equals("左机翼") || other.name.Equals("右机翼") || other.name.Equals("左尾翼")  || other.name.Equals("左尾翼_1") || other.name.Equals("右尾翼") || other.name.Equals("右尾翼_1"))
        {
            if (!initPlane.boomonce)
            {
                initPlane.boomonce = true;
                initPlane.unNormalStop = true;
                initPlane.runboom();
                initPlane.boomStatus = 3;
            }
        }
        // Wheel triggers only set isGearDown and never crash, whatever isCity is.
        if (other.name.Equals("前轮") || other.name.Equals("左轮") || other.name.Equals("右轮"))
        {
            if (!initPlane.boomonce)
            {
                initPlane.isGearDown = true;

            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        rb = GameObject.Find("Aircraft").GetComponent<Rigidbody>();
        initPlane = GameObject.Find("InitPlaneObject").GetComponent<InitPlaneOld>();
        if (isCity)
        {
            if (other.collider.name.Equals("机身") && !initPlane.boomonce)
            {
                //失速炸机
                initPlane.boomonce = true;
                initPlane.unNormalStop = true;
                initPlane.runboom();
                initPlane.boomStatus = 1;
            }
            // In city mode, a wheel touching this object is itself a crash, with status 3.
            if (other.collider.name.Equals("前轮") || other.collider.name.Equals("左轮") || other.collider.name.Equals("右轮"))
            {
                if (!initPlane.boomonce)
                {
                    initPlane.isGearDown = true;
                    //失速炸机
                    initPlane.boomonce = true;
                    initPlane.unNormalStop = true;
                    initPlane.runboom();
                    initPlane.boomStatus = 3;

                }
            }

            if (other.collider.name.Equals("左机翼") || other.collider.name.Equals("右机翼") || other.collider.name.Equals("左尾翼")  || other.collider.name.Equals("左尾翼_1") || other.collider.name.Equals("右尾翼") || other.collider.name.Equals("右尾翼_1") || other.collider.name.Equals("垂直尾翼"))
            {
                if (!initPlane.boomonce)
                {
                    initPlane.boomonce = true;
                    initPlane.unNormalStop = true;
                    initPlane.runboom();
                    initPlane.boomStatus = 3;
                    return;                
                }
            }
        }
        else
        {
            if (other.collider.name.Equals("机身") && !initPlane.boomonce)
            {
                //失速炸机
                initPlane.boomonce = true;
                initPlane.unNormalStop = true;
                initPlane.runboom();
                initPlane.boomStatus = 1;
            }

            // Outside city mode, wheels only mark the gear as down, matching the trigger path.
            if (other.collider.name.Equals("前轮") || other.collider.name.Equals("左轮") || other.collider.name.Equals("右轮"))
            {
                if (!initPlane.boomonce)
                {
                    initPlane.isGearDown = true;
                }
            }

            if (other.collider.name.Equals("左机翼") || other.collider.name.Equals("右机翼") || other.collider.name.Equals("左尾翼")  || other.collider.name.Equals("左尾翼_1") || other.collider.name.Equals("右尾翼") || other.collider.name.Equals("右尾翼_1") || other.collider.name.Equals("垂直尾翼"))
            {
                if (!initPlane.boomonce)
                {
                    initPlane.boomonce = true;
                    initPlane.unNormalStop = true;
                    initPlane.runboom();
                    initPlane.boomStatus = 3;
                }
            }
        }
    }
}

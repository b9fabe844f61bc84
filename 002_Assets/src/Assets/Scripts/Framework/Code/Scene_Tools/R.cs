/*
 * Logs this object's rotation quaternion x, y and z once, at the first physics step after more
 * than one second of accumulated fixed time.
 */
using UnityEngine;

public class R : MonoBehaviour
{
    float timer = 0;
    bool record = false;
    void Start()
    {
    }

    void FixedUpdate()
    {
        timer += Time.fixedDeltaTime;
        if(timer > 1 && !record)
        {
            record = true;
            print("正方体旋转：" + this.transform.rotation.x + "---" + this.transform.rotation.y + "---" + this.transform.rotation.z);
        }
    }

}

using UnityEngine;

/// <summary>
/// 螺旋桨旋转：绕自身 z 轴以 speed（度/秒）转动，AirplaneController.propeller 按油门设置 speed
/// </summary>
public class Rotator : MonoBehaviour
{
    public float speed;

    void Update()
    {
        transform.Rotate(0f, 0f, speed * Time.deltaTime, Space.Self);
    }
}

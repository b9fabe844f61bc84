/// <summary>
/// 试飞阶段（自动驾驶状态机）。第一个值是未起飞前的默认状态。
/// </summary>
public enum AirPlaneState
{
    init,           //未开始
    ready,          //准备
    ready_to_go,    //准备起飞
    initialization, //初始化
    taking_off,     //起飞滑跑
    Climb,          //爬升
    Climb1,         //改平
    level_flight,   //巡航
    level_flight1,  //下降准备
    landing,        //着陆
    end_of_flight   //结束
}

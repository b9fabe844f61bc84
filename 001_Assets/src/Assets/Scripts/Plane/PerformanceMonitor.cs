using UnityEngine;

/// <summary>
/// 性能监视（试飞场景里挂在 InitPlaneOld.performanceMonitor 上，脚本中没有调用它的成员）
/// </summary>
public class PerformanceMonitor : MonoBehaviour
{
}

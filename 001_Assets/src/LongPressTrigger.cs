/*
 * Raises onLongPress once a pointer has stayed down for one second: each press records the time
 * and starts a coroutine that checks after waiting, and each release clears the flag that
 * coroutine reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 长按触发器组件，用于实现长按功能
/// 挂载到需要响应长按的GameObject上
/// </summary>
public class LongPressTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// 长按触发后执行的事件
    /// </summary>
    public UnityEvent onLongPress;
    
    // 内部状态变量
    private bool isPointerDown;      // 指针是否按下
    private float pressStartTime;    // 按下开始时间
    
    /// <summary>
    /// 当指针按下时调用
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
        // 记录按下时间
        pressStartTime = Time.time;
        
        // 启动长按检测协程
        StartCoroutine(DetectLongPress());
    }
    
    /// <summary>
    /// 当指针释放时调用
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
    }
    
    /// <summary>
    /// 协程：检测是否达到长按时间阈值（1秒）
    /// </summary>
    private IEnumerator DetectLongPress()
    {
        yield return new WaitForSeconds(1f);
        // The flag rules out a release during the wait, and the time rules out a newer press that
        // started less than a second ago.
        if (isPointerDown && Time.time - pressStartTime >= 1f)
        {
            onLongPress.Invoke();
        }
    }
}

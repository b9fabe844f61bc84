using UnityEngine;

public class UISwitcher : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 切换UI内容函数
    /// </summary>
    public virtual void InitContent() { }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂在机身上：记录哪些机翼、尾翼正贴着机身（isXXReady）。
/// 零件被回收或重置时，编辑器调用 recevepart(零件名) 清除该零件的状态。
/// </summary>
public class CollisionLimitation : MonoBehaviour
{
    public bool isLeftWingReady;
    public bool isRightWingReady;
    public bool isTailHLReady;
    public bool isTailHRReady;
    public bool isTailVReady;

    //贴着机身的零件碰撞体
    private readonly HashSet<Collider> touchingParts = new HashSet<Collider>();

    private void OnTriggerEnter(Collider other)
    {
        if (PartName(other.name) == null || other.transform.tag == "floor") return;
        touchingParts.Add(other);
        Refresh();
    }

    private void OnTriggerStay(Collider other)
    {
        if (PartName(other.name) == null || other.transform.tag == "floor") return;
        touchingParts.Add(other);
        Refresh();
    }

    private void OnTriggerExit(Collider other)
    {
        touchingParts.Remove(other);
        Refresh();
    }

    /// <summary>
    /// 回收/重置零件：清除该零件贴着机身的状态（partName 含零件名即可，如“左机翼”“左机翼_1”）
    /// </summary>
    public void recevepart(string partName)
    {
        string part = PartName(partName);
        if (part == null) return;
        touchingParts.RemoveWhere(c => c == null || PartName(c.name) == part);
        Refresh();
    }

    private void Refresh()
    {
        isLeftWingReady = false;
        isRightWingReady = false;
        isTailHLReady = false;
        isTailHRReady = false;
        isTailVReady = false;
        touchingParts.RemoveWhere(c => c == null || !c.gameObject.activeInHierarchy);
        foreach (Collider c in touchingParts)
        {
            switch (PartName(c.name))
            {
                case "左机翼": isLeftWingReady = true; break;
                case "右机翼": isRightWingReady = true; break;
                case "左尾翼": isTailHLReady = true; break;
                case "右尾翼": isTailHRReady = true; break;
                case "垂直尾翼": isTailVReady = true; break;
            }
        }
    }

    private static string PartName(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (string part in new[] { "左机翼", "右机翼", "左尾翼", "右尾翼", "垂直尾翼" })
        {
            if (name.Contains(part)) return part;
        }
        return null;
    }
}

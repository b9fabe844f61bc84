using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂在每个机翼、尾翼上：
/// isPartTrigger 该零件正与另一个零件（不是机身、地面）相交；
/// isLinkBody 该零件已接到机身上（由机身的 CheckObjTouch 写入）。
/// </summary>
public class CollisionPart : MonoBehaviour
{
    public bool isPartTrigger;
    public bool isLinkBody;

    //正在相交的其他零件碰撞体
    private readonly HashSet<Collider> touchingParts = new HashSet<Collider>();

    private void OnTriggerEnter(Collider other)
    {
        if (!IsOtherPart(other)) return;
        touchingParts.Add(other);
        Refresh();
    }

    private void OnTriggerStay(Collider other)
    {
        if (!IsOtherPart(other)) return;
        touchingParts.Add(other);
        Refresh();
    }

    private void OnTriggerExit(Collider other)
    {
        touchingParts.Remove(other);
        Refresh();
    }

    private void OnDisable()
    {
        touchingParts.Clear();
        isPartTrigger = false;
        isLinkBody = false;
    }

    private void Refresh()
    {
        touchingParts.RemoveWhere(c => c == null || !c.gameObject.activeInHierarchy);
        isPartTrigger = touchingParts.Count > 0;
    }

    //另一个零件：带 CollisionPart 的物体（或其子物体），不是自己
    private bool IsOtherPart(Collider other)
    {
        if (other == null || other.transform.tag == "floor") return false;
        CollisionPart part = other.GetComponentInParent<CollisionPart>();
        return part != null && part != this;
    }
}

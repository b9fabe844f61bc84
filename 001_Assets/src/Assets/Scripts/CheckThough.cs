using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂在机身的“座舱”上：检查机翼、尾翼是否穿过座舱。
/// isXXThough1 由机身的 CheckObjTouch 写入，isXXThough2 是座舱自己的触发检测，
/// isXXThough 是编辑器（MainEditorScript.CheckPartConnectTips）汇总后的结果。
/// </summary>
public class CheckThough : MonoBehaviour
{
    public bool isLeftWingThough;
    public bool isRightWingThough;
    public bool isTailHLThough;
    public bool isTailHRThough;
    public bool isTailVThough;

    public bool isLeftWingThough1;
    public bool isRightWingThough1;
    public bool isTailHLThough1;
    public bool isTailHRThough1;
    public bool isTailVThough1;

    public bool isLeftWingThough2;
    public bool isRightWingThough2;
    public bool isTailHLThough2;
    public bool isTailHRThough2;
    public bool isTailVThough2;

    //正在穿过座舱的零件碰撞体
    private readonly HashSet<Collider> throughColliders = new HashSet<Collider>();

    private void OnTriggerEnter(Collider other)
    {
        if (PartName(other) == null) return;
        throughColliders.Add(other);
        Refresh();
    }

    private void OnTriggerStay(Collider other)
    {
        if (PartName(other) == null) return;
        throughColliders.Add(other);
        Refresh();
    }

    private void OnTriggerExit(Collider other)
    {
        throughColliders.Remove(other);
        Refresh();
    }

    private void OnDisable()
    {
        throughColliders.Clear();
        Refresh();
    }

    private void Refresh()
    {
        isLeftWingThough2 = false;
        isRightWingThough2 = false;
        isTailHLThough2 = false;
        isTailHRThough2 = false;
        isTailVThough2 = false;
        throughColliders.RemoveWhere(c => c == null || !c.gameObject.activeInHierarchy);
        foreach (Collider c in throughColliders)
        {
            switch (PartName(c))
            {
                case "左机翼": isLeftWingThough2 = true; break;
                case "右机翼": isRightWingThough2 = true; break;
                case "左尾翼": isTailHLThough2 = true; break;
                case "右尾翼": isTailHRThough2 = true; break;
                case "垂直尾翼": isTailVThough2 = true; break;
            }
        }
    }

    //零件名：“左机翼”或其低模子物体“左机翼_1”都算左机翼
    private static string PartName(Collider other)
    {
        if (other == null || other.transform.tag == "floor") return null;
        string name = other.name.EndsWith("_1") ? other.name.Substring(0, other.name.Length - 2) : other.name;
        switch (name)
        {
            case "左机翼":
            case "右机翼":
            case "左尾翼":
            case "右尾翼":
            case "垂直尾翼":
                return name;
        }
        return null;
    }
}

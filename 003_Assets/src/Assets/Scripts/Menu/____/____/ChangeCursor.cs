/*
 * Shows a custom cursor texture and the optional limitObj while the pointer is over this object,
 * and restores the default cursor and hides limitObj on exit or click. The three callbacks come
 * from Unity's EventSystem through the pointer interfaces.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class ChangeCursor : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

    public Texture2D texture;
     /// <summary>
     /// Pixel offset in texture used as the cursor's click point.
     /// </summary>
     private Vector2 hotspot = new Vector2(115, 65);
    public GameObject limitObj;
   
   
    void Start()
    {
        
    }

   
    void Update()
    {
        
    }
   
    public void OnPointerEnter(PointerEventData eventData)
    {
        //光标移入触发
        Cursor.SetCursor(texture, hotspot, CursorMode.Auto);
        if (limitObj!=null)
        {
            limitObj.SetActive(true);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        //按钮点击触发
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        if (limitObj != null)
        {
            limitObj.SetActive(false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        //光标移出触发
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        if (limitObj != null)
        {
            limitObj.SetActive(false);
        }
    }

}

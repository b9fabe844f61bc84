using UnityEngine;

public class PitchOn : MonoBehaviour
{
    public UIManage AU;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(AU.hit.collider == null)
        {
            return;
        }

        if (AU.hit.transform == this.gameObject.transform)//有选中物体
        {
            this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.1f , 1.1f, 1.1f);
        }
        else//无选中物体
        {
            this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f , 1f , 1f);
        }
    }
} // class PitchOn

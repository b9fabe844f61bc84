/*
 * Moves keyboard focus to the next InputField in the list on each Tab press, wrapping from the
 * last back to the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldTab : MonoBehaviour
{
    public List<InputField> inputFields=new List<InputField>();
    public int index;
    public int counts;
    void Start()
    {
        counts = inputFields.Count;
    }

    void Update()
    {
        // 监听Tab按键
        if (Input.GetKeyDown(KeyCode.Tab)) 
        {
            // 遍历inputField
            for (int i = 0; i < inputFields.Count; i++)
            {
                // 如果键盘在inputField上
                if (inputFields[i].isFocused) 
                {
                    index = i;
                    break;
                }
            }
            // With three fields and the third focused, index 2 is not below 2, so focus wraps to
            // index 0; if none is focused, index keeps its last value.
            if (index < counts - 1)
            {
                index++;
                // 切换到下一个inputField
                inputFields[index].Select();
            }
            else if (counts > 0)
            {
                index = 0;
                // 切换到第一个inputField
                inputFields[index].Select();
            }
        }
    }
}

/*
 * Moves keyboard focus through a list of input fields on each Tab press, wrapping from the last
 * field back to the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldTab : MonoBehaviour
{
    public List<InputField> inputFields = new List<InputField>();
    public int index;
    public int counts;
    void Start()
    {
        // The wrap point stays at the count read here, so fields added to the list later are never
        // reached by Tab.
        counts = inputFields.Count;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            for (int i = 0; i < inputFields.Count; i++)
            {
                if (inputFields[i].isFocused)
                {
                    index = i;
                    break;
                }
            }
            // With three fields and the last one focused, 2 >= 2 wraps to 0; if no field is
            // focused, index keeps its old value and stepping continues from there.
            if (index >= counts - 1)
            {
                if (counts > 0)
                {
                    index = 0;
                    inputFields[index].Select();
                }
                return;
            }
            else
            {
                index++;
                inputFields[index].Select();
                return;
            }
        }
    }

}

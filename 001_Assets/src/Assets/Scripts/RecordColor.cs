/*
 * Keeps a bounded undo/redo history of area color changes and replays them through the
 * ColorAreaManager on this GameObject. AddNewColorStep appends a step and discards any steps above
 * the current position. UndoStep paints a step's stored previous color and moves StepIndex down,
 * while RedoStep moves it up and paints that step's new color. Each replay finds its pixel data
 * through the PlaneAttribute above the step's object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RecordColor : MonoBehaviour
{
    public List<DoColor> DoColors;
    public bool isRedo;
    /// <summary>
    /// Position of the latest applied step; it is -1 after every step has been undone.
    /// </summary>
    private int StepIndex;

    private int continuUndoIndex;

    void Start()
    {
        ResetSteps();
    }

    public void ResetSteps()
    {
        isRedo = false;
        StepIndex = 0;
        continuUndoIndex = 0;
        DoColors = new List<DoColor>();
    }

    public void AddNewColorStep(Transform obj, int ColorAreaIndex, Color color01, Color color02)
    {
        DoColor doColor = new DoColor();
        doColor.optObject = obj;
        doColor.stepAreaIndex = ColorAreaIndex;
        doColor.stepColor = color01;
        // color01 is the color UndoStep paints back, and color02 is the color RedoStep paints.
        doColor.CurrentColor = color02;



        // After undos, steps above StepIndex are dropped so redo cannot return to them; with
        // StepIndex 1 and three steps, the third is removed.
        if (StepIndex < DoColors.Count - 1)
        {
            Debug.LogFormat("当前索引{0}，当前容量{1}", StepIndex, DoColors.Count);
            while (DoColors.Count - 1 > StepIndex)
            {
                DoColors.RemoveAt(DoColors.Count - 1);
            }
        }

        // Trimming happens before Add, so the list can reach 11 entries.
        while (DoColors.Count > 10)
        {
            DoColors.RemoveAt(0);
        }

        DoColors.Add(doColor);
        StepIndex = DoColors.Count - 1;
    }

    public void UndoStep()
    {
        if (DoColors.Count > 0)
        {
            int index = StepIndex;

            if (index < 0)
            {
                Debug.Log("触发底线" + index);
                StepIndex = -1;
                return;
            }

            List<PixelsList> _pixelsLists = DoColors[index].optObject.GetComponentInParent<PlaneAttribute>()._pixelsLists;
            transform.GetComponent<ColorAreaManager>().ToColor(DoColors[index].stepAreaIndex, _pixelsLists, DoColors[index].optObject, DoColors[index].stepColor);


            StepIndex--;
            Debug.Log("UndoStep" + index);
        }

    }

    public void RedoStep()
    {
        if (DoColors.Count > 0)
        {
            StepIndex++;
            int index = StepIndex;
            if (index > DoColors.Count - 1)
            {
                Debug.Log("触发底线" + index);
                StepIndex = DoColors.Count - 1;
                return;
            }

            // Set on the first successful redo; in this class only ResetSteps clears it.
            isRedo = true;
            List<PixelsList> _pixelsLists = DoColors[index].optObject.GetComponentInParent<PlaneAttribute>()._pixelsLists;
            transform.GetComponent<ColorAreaManager>().color = DoColors[index].CurrentColor;
            transform.GetComponent<ColorAreaManager>().ToColor(DoColors[index].stepAreaIndex, _pixelsLists, DoColors[index].optObject);

            Debug.Log("RedoStep" + index);
        }

    }
}

[Serializable]
public class DoColor
{
    public Transform optObject;
    public int stepAreaIndex;
    public Color stepColor;
    public Color CurrentColor;
}

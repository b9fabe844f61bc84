using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 编辑器操作记录：零件的显示/隐藏/更换，可撤销、重做（与 RecordColor 同一套步骤栈）
/// </summary>
public class RecordEditor : MonoBehaviour
{
    public List<EditorStep> EditorSteps;
    public bool isRedo;
    private int StepIndex;

    void Start()
    {
        ResetSteps();
    }

    public void ResetSteps()
    {
        isRedo = false;
        StepIndex = -1;
        EditorSteps = new List<EditorStep>();
    }

    public void AddNewEditorStep(OptType optType, DoStep step, DoStep step2 = null)
    {
        if (EditorSteps == null) ResetSteps();

        EditorStep editorStep = new EditorStep { optType = optType, step = step, step2 = step2 };

        //撤销后再操作，丢弃后面可重做的步骤
        while (EditorSteps.Count - 1 > StepIndex)
        {
            EditorSteps.RemoveAt(EditorSteps.Count - 1);
        }

        EditorSteps.Add(editorStep);
        while (EditorSteps.Count > 10)
        {
            EditorSteps.RemoveAt(0);
        }
        StepIndex = EditorSteps.Count - 1;
    }

    public void UndoStep()
    {
        if (EditorSteps == null || StepIndex < 0)
        {
            Debug.Log("触发底线" + StepIndex);
            return;
        }

        EditorStep editorStep = EditorSteps[StepIndex];
        switch (editorStep.optType)
        {
            case OptType.hiddenObject:
                ShowStep(editorStep.step);
                break;
            case OptType.showObject:
                HideStep(editorStep.step);
                break;
            case OptType.SwitchObject:
                HideStep(editorStep.step2);
                ShowStep(editorStep.step);
                break;
        }
        StepIndex--;
        Debug.Log("UndoStep" + (StepIndex + 1));
    }

    public void RedoStep()
    {
        if (EditorSteps == null || StepIndex + 1 > EditorSteps.Count - 1)
        {
            Debug.Log("触发底线" + (StepIndex + 1));
            return;
        }

        StepIndex++;
        isRedo = true;
        EditorStep editorStep = EditorSteps[StepIndex];
        switch (editorStep.optType)
        {
            case OptType.hiddenObject:
                HideStep(editorStep.step);
                break;
            case OptType.showObject:
                ShowStep(editorStep.step);
                break;
            case OptType.SwitchObject:
                HideStep(editorStep.step);
                ShowStep(editorStep.step2);
                break;
        }
        Debug.Log("RedoStep" + StepIndex);
    }

    //恢复零件：显示并还原当时的位置、旋转、缩放
    private void ShowStep(DoStep step)
    {
        if (step == null || step.optObject == null) return;
        if (step.isChangeActive)
        {
            step.optObject.gameObject.SetActive(true);
        }
        step.optObject.position = step.stepPostion;
        step.optObject.rotation = step.stepRotation;
        step.optObject.localScale = step.stepScale;
        SetModuleIndex(step.optObject, true);
    }

    private void HideStep(DoStep step)
    {
        if (step == null || step.optObject == null) return;
        if (step.isChangeActive)
        {
            step.optObject.gameObject.SetActive(false);
        }
        SetModuleIndex(step.optObject, false);
    }

    //同步编辑器的零件索引（机身、机翼、尾翼、螺旋桨）
    private void SetModuleIndex(Transform obj, bool isShow)
    {
        MainEditorScript editor = GetComponent<MainEditorScript>();
        if (editor == null || editor.planeProtoTypes == null || editor.moduleIndex == null) return;

        for (int i = 0; i < editor.planeProtoTypes.Count; i++)
        {
            PlaneProtoType proto = editor.planeProtoTypes[i];
            int index = isShow ? i : -1;
            if (obj == proto.PlaneBody) editor.moduleIndex.BodyIndex = index;
            else if (obj == proto.LeftWing) editor.moduleIndex.LeftWingIndex = index;
            else if (obj == proto.RightWing) editor.moduleIndex.RightWingIndex = index;
            else if (obj == proto.Tail_H_L) editor.moduleIndex.TailHLIndex = index;
            else if (obj == proto.Tail_H_R) editor.moduleIndex.TailHRIndex = index;
            else if (obj == proto.Tail_V) editor.moduleIndex.TailVIndex = index;
            else if (obj == proto.ThrustObj) editor.moduleIndex.ThrustObjIndex = index;
        }
    }

    [Serializable]
    public class EditorStep
    {
        public OptType optType;
        public DoStep step;
        public DoStep step2;
    }
}

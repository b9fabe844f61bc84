/*
 * Serializable wrapper that holds a list of PracticeSettings as one object.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class CurrentPracticeSettingList{
    public List<PracticeSettings> List;
}

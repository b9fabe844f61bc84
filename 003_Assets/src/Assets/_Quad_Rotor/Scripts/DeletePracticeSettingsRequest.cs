/*
 * A serializable object whose only content is a long id field.
 */
using LitJson;


using UnityEngine;

[System.Serializable]
public class DeletePracticeSettingsRequest
{
    public long id;
}

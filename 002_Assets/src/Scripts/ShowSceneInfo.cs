/*
 * Logs every scene entry returned by SceneInfoLoader once at startup, then switches to the scene
 * at build index 1.
 */
using System.Collections.Generic;
using BuildPublisher;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShowSceneInfo : MonoBehaviour
{
    void Start()
    {
        foreach (SceneInfo scene in BuildPublisher.SceneInfoLoader.Load().scenes)
        {
            Debug.Log("Scene: " + scene.name);
            Debug.Log("Description: " + scene.description);
            Debug.Log("Type: " + scene.type);
            Debug.Log($"Is Racing: {scene.IsRacing}");
            // A null tracks object falls back to an empty list, so Join prints an empty string
            // instead of throwing.
            Debug.Log("Tracks: " + string.Join(", ", scene.tracks?.GetAll() ?? new List<string>()));
          
        }
        SceneManager.LoadScene(1);

    }
    void Update()
    {
        
    }
}

/*
 * Waits two seconds after start, then loads the RaceLogin scene; Start calls the async method
 * without awaiting it.
 */
using Cysharp.Threading.Tasks;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoLoadLoginScene : MonoBehaviour
{
    void Start()
    {

        LoadScene();
    }

    void Update()
    {
    }

    async Task LoadScene() {

        await UniTask.Delay(2000);
        SceneManager.LoadScene("RaceLogin");
    }
}

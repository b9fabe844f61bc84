using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoLoadLoginScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SceneManager.LoadScene(SceneEnum.Login);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

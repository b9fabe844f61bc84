using UnityEngine;

public class Pro : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log(PlayerPrefs.GetString("333"));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

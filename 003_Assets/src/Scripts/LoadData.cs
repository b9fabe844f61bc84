using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡数据  传递下一关数据
/// </summary>
public class LoadData : MonoBehaviour
{
    private static LoadData instance;
    public List<int> Penaltytime= new List<int>();
    public string sceneName;

    public static LoadData Instance { get => instance; set => instance = value; }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

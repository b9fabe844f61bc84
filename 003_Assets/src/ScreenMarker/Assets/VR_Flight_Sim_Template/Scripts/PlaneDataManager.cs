/*
 * Keeps one PlaneDataManager alive across scene loads to carry plane data, four textures and a
 * return-to-editor flag.
 */
using UnityEngine;

public class PlaneDataManager : MonoBehaviour
{
    /// <summary>
    /// The flag is static, so the first instance to run Awake clears it and every later instance
    /// destroys its own object.
    /// </summary>
    private static bool origional = true;
    static PlaneDataManager instance;
    public Texture2D planeTexture01;
    public Texture2D planeTexture02;
    public Texture2D planeTexture03;
    public Texture2D planeTexture04;
    public static PlaneDataManager Instance
    {
        get
        {
            // Falls back to a scene search when the property is read while no instance has been
            // stored.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PlaneDataManager)) as PlaneDataManager;
            }
            return instance;
        }
    }

    public bool isBackToEditor = false;
    public PlaneData _PlaneData = null;

    void Awake()
    {
        if (origional)
        {
            instance = this;
            origional = false;
            DontDestroyOnLoad(this.gameObject);//在切换场景时不要销毁该物体
        }
        else
        {
            Destroy(this.gameObject);//在后期加载的同脚本的对象上，执行该销毁
        }
    }

}

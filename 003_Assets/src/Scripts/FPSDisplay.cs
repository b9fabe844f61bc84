/*
 * Shows a smoothed frame rate in a UI Text that survives scene loads, coloured by thresholds.
 * Awake keeps the object alive and finds or builds the Text. Update smooths the unscaled frame
 * time every frame and refreshes the label every updateInterval seconds. The toggle methods hide
 * the label and stop Update's work, and GetCurrentFPS returns the last refreshed value, which is 0
 * before the first refresh.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FPS顯示器 - 顯示當前遊戲幀率
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    [Header("FPS显示设置")]
    [SerializeField] private bool showFPS = true;
    [SerializeField] private float updateInterval = 0.5f;
    [SerializeField] private Color goodFPSColor = Color.green;
    [SerializeField] private Color mediumFPSColor = Color.yellow;
    [SerializeField] private Color badFPSColor = Color.red;
    [SerializeField] private int goodFPSThreshold = 60;
    [SerializeField] private int mediumFPSThreshold = 30;
    
    [SerializeField] private Text fpsText;
    
    private float deltaTime = 0.0f;
    private float fps = 0.0f;
    private float timeSinceLastUpdate = 0f;
    
    private void Awake()
    {
        // 确保在场景切换时不被销毁
        DontDestroyOnLoad(gameObject);
        
        // 如果没有指定FPS文本，尝试查找子对象上的Text组件
        if (fpsText == null)
        {
            fpsText = GetComponentInChildren<Text>();
        }

        // 如果仍然没有找到，创建一个基本的FPS文本对象
        if (fpsText == null)
        {
            CreateFPSText();
        }
    }
    
    private void CreateFPSText()
    {
        // 创建一个简单的Canvas和文本用于显示FPS
        var canvasObj = new GameObject("FPSCanvas");
        // The fallback label is parented under this object, so it is carried across scene loads
        // along with it.
        canvasObj.transform.SetParent(transform);
        
        var canvas = canvasObj.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = 999; // 确保在最上层
        
        var scaler = canvasObj.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // With ScaleWithScreenSize, the 24-point text and 200x30 box are laid out for 1920x1080
        // and scale with the actual screen.
        scaler.referenceResolution = new Vector2(1920, 1080);
        
        var textObj = new GameObject("FPSText");
        textObj.transform.SetParent(canvasObj.transform);
        
        fpsText = textObj.AddComponent<Text>();
        fpsText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        fpsText.fontSize = 24;
        fpsText.color = Color.white;
        fpsText.alignment = TextAnchor.UpperLeft;
        fpsText.text = "FPS: 0";
        
        // 设置位置在左上角
        var rt = fpsText.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(0, 1);
        rt.pivot = new Vector2(0, 1);
        // Anchor and pivot both sit at the top-left corner, so the box starts 10 units right of
        // and 10 units below that corner.
        rt.anchoredPosition = new Vector2(10, -10);
        rt.sizeDelta = new Vector2(200, 30);
    }
    
    private void Update()
    {
        if (!showFPS || fpsText == null)
            return;
            
        // 使用指数平滑计算FPS (确保更稳定的读数)
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        
        // Unscaled time keeps the reading moving even while Time.timeScale is 0.
        timeSinceLastUpdate += Time.unscaledDeltaTime;
        if (timeSinceLastUpdate >= updateInterval)
        {
            // deltaTime starts at 0, so the first reading runs high. At a steady 0.016 s frame,
            // about 30 frames in 0.5 s reach 1 - 0.9^30 ≈ 96% of the true average, so the label
            // shows about 65 instead of 62.5.
            fps = 1.0f / deltaTime;
            timeSinceLastUpdate = 0f;
            
            // 更新FPS文本
            fpsText.text = string.Format("FPS: {0:F1}", fps);
            
            // 根据FPS更改颜色
            if (fps >= goodFPSThreshold)
            {
                fpsText.color = goodFPSColor;
            }
            else if (fps >= mediumFPSThreshold)
            {
                fpsText.color = mediumFPSColor;
            }
            else
            {
                fpsText.color = badFPSColor;
            }
        }
    }
    
    /// <summary>
    /// 在运行时切换FPS显示
    /// </summary>
    public void ToggleFPSDisplay()
    {
        showFPS = !showFPS;
        if (fpsText != null)
        {
            fpsText.gameObject.SetActive(showFPS);
        }
    }
    
    /// <summary>
    /// 设置FPS显示状态
    /// </summary>
    public void SetFPSDisplay(bool enabled)
    {
        showFPS = enabled;
        if (fpsText != null)
        {
            fpsText.gameObject.SetActive(showFPS);
        }
    }
    
    /// <summary>
    /// 获取当前计算的FPS值
    /// </summary>
    public float GetCurrentFPS()
    {
        return fps;
    }
}

/*
 * Loads one scene asynchronously behind a loading screen whose slider and percentage text ease
 * toward the real load progress. Each public entry point returns early while isOpenLoading is set,
 * then sets it, zeroes the slider, picks nextSceneName (a fixed name, LoadData.Instance.sceneName,
 * a parameter or the current scene) and starts AsyncLoading, and most also show the first four
 * children of loadingImage. AsyncLoading starts the load with activation held back, and Update
 * advances the slider and releases activation once the shown value reaches 100%. isOpenLoading is
 * cleared only in Awake, so one instance accepts a single load request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// 场景读取
/// </summary>
public class LoadSceneManage : MonoBehaviour
{
    public Slider loadingSlider;
    public Text loadingText;
    public GameObject loadingImage;

    /// <summary>
    /// Kept between calls, so restarts and LoadEndUi can reuse a name stored by an earlier call.
    /// </summary>
    string nextSceneName;
    public bool isOpenLoading;
    AsyncOperation operation;
    float targetValue;
    /// <summary>
    /// Lerp factor per second: at 60 fps, each frame closes about 1.7% of the remaining gap.
    /// </summary>
    float loadingSpeed = 1;
    public bool isBack;

    public Sprite[] saidaos;
    private void Awake()
    {
        loadingSlider.value = 0;
        isOpenLoading = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(isOpenLoading)
        {
            // The operation is only assigned after AsyncLoading's end-of-frame wait, so the first
            // frame after a request has nothing to read.
            if(operation == null)
            {
                return;
            }
               
            //异步操作假场景不会马上变成0.9，但是会保持可见进度
            targetValue = operation.progress;//本次操作的进度

            // While allowSceneActivation is false, Unity's progress stops at 0.9, so the target is
            // forced to 1 or the bar would never fill and activation would never be released.
            if (operation.progress >= 0.9f)
            {
                targetValue = 1;
            }

            if (targetValue != loadingSlider.value)
            {
                loadingSlider.value = Mathf.Lerp(loadingSlider.value, targetValue, Time.deltaTime * loadingSpeed);
                // Lerp only approaches its target, so a value within 0.01 is snapped: 0.995 with a
                // target of 1 becomes exactly 1.
                if (Mathf.Abs(loadingSlider.value - targetValue) < 0.01f) //假近似
                {
                    loadingSlider.value = targetValue;
                }
            }
            loadingText.text = ((int)(loadingSlider.value * 100)).ToString() + "%";

            // The cast truncates (0.999 gives 99), so activation waits for the snapped value of
            // exactly 1.
            if((int)(loadingSlider.value*100) == 100)
            {
                operation.allowSceneActivation = true;

            }
        }
        
    }

    public void restarts()
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        isOpenLoading = true;
     
        // loadingImage must have at least four children, or GetChild throws.
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
            loadingImage.transform.GetChild(1).gameObject.SetActive(true);
            loadingImage.transform.GetChild(2).gameObject.SetActive(true);
            loadingImage.transform.GetChild(3).gameObject.SetActive(true);
            loadingSlider.value = 0;
        // With no stored target, the current scene is reloaded.
        if (string.IsNullOrEmpty(nextSceneName))
        {
            nextSceneName = SceneManager.GetActiveScene().name;
        }
        StartCoroutine(AsyncLoading());
    }

    public void Loadscene()
    {
        if (isOpenLoading)
        {
            return;
        }
        isOpenLoading = true;
        loadingSlider.value = 0;
        // LoadData.Instance must already be assigned, or reading sceneName throws.
        nextSceneName = LoadData.Instance.sceneName;
        StartCoroutine(AsyncLoading());
    }
    /// <summary>
    /// 异步读取
    /// </summary>
    IEnumerator AsyncLoading()
    {
        // Waiting one frame lets the freshly shown loading UI render before the load begins.
        yield return new WaitForEndOfFrame();
        operation = SceneManager.LoadSceneAsync(nextSceneName);// 异步加载场景
        // Holding activation keeps the current scene alive until Update has filled the slider.
        operation.allowSceneActivation = false;
        yield return operation;
    }
    public void LoadEndUi()
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        // Freezes the aircraft's Rigidbody so it cannot move while the loading screen runs.
        ThroughRingManage._aircraft.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        isOpenLoading = true;
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
        loadingImage.transform.GetChild(1).gameObject.SetActive(true);
        loadingImage.transform.GetChild(2).gameObject.SetActive(true);
        loadingImage.transform.GetChild(3).gameObject.SetActive(true);
        loadingSlider.value = 0;
        // When IsFall is false, nextSceneName is left unchanged and the stored name is loaded.
        if (ThroughRingManage.IsFall)
        {
            // Contains matches any scene name that includes this text, unlike the exact match
            // below.
            if (SceneManager.GetActiveScene().name.Contains("Basic - Tutorial"))
            {
                nextSceneName = "ScoreShowBasic";
            }
            else if(SceneManager.GetActiveScene().name == "4th_Queenstown")
            {
                nextSceneName = "CompleteLevelW";
            }
            else
            {
                nextSceneName = "CompleteLevel";
            }
        }
        StartCoroutine(AsyncLoading());
    }
    /// <summary>
    /// 切换到游戏结束
    /// </summary>
    public void GameOver()
    {
        if (isOpenLoading)
        {
            return;
        }
        isOpenLoading = true;
        loadingSlider.value = 0;
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
        loadingImage.transform.GetChild(1).gameObject.SetActive(true);
        loadingImage.transform.GetChild(2).gameObject.SetActive(true);
        loadingImage.transform.GetChild(3).gameObject.SetActive(true);
        nextSceneName = "ScoreShow";
        StartCoroutine(AsyncLoading());
    }
    public void ChangeToScoreShowBasic()
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        isOpenLoading = true;
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
        loadingImage.transform.GetChild(1).gameObject.SetActive(true);
        loadingImage.transform.GetChild(2).gameObject.SetActive(true);
        loadingImage.transform.GetChild(3).gameObject.SetActive(true);
        loadingSlider.value = 0;
        nextSceneName = "ScoreShowBasic";
        StartCoroutine(AsyncLoading());
    }

    /// <summary>
    /// Unlike GameOver, this and the next two methods only reset the slider and do not show
    /// loadingImage's children.
    /// </summary>
    public void OnClickBackToMainMenu1()
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        isOpenLoading = true;
        loadingSlider.value = 0;
        nextSceneName = "ScoreShowBasic";
        StartCoroutine(AsyncLoading());
    }
    public void OnClickBackToJ()
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        isOpenLoading = true;
        loadingSlider.value = 0;
        nextSceneName = "j";
        StartCoroutine(AsyncLoading());
    }
    public void OnClickBackToMainMenu()
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        isOpenLoading = true;
        loadingSlider.value = 0;
        if (UIManage.isVR)
        {
            nextSceneName = "StartMenu2D";
        }
        else
        {
            nextSceneName = "StartMenu2D";
        }
        StartCoroutine(AsyncLoading());
    }
    /// <summary>
    /// 跳转场景-制定场景
    /// </summary>
    public void loadingScene(string Scenename)
    {
        if (isOpenLoading)//正在加载时直接返回，防止加载失败
        {
            return;
        }
        isOpenLoading = true;
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
        loadingImage.transform.GetChild(1).gameObject.SetActive(true);
        loadingImage.transform.GetChild(2).gameObject.SetActive(true);
        loadingImage.transform.GetChild(3).gameObject.SetActive(true);
        loadingSlider.value = 0;
        // Any name is passed straight to LoadSceneAsync, so it must be a scene in the build
        // settings.
        nextSceneName = Scenename;
        StartCoroutine(AsyncLoading());
    }

}

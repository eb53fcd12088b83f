/*
 * Loads a scene asynchronously behind a progress screen and then runs an optional callback. Either
 * static entry point first stores the scene name and callback in static fields:
 * LoadNewSceneIndependen switches to a scene named "Loading", while LoadNewScene creates the
 * loading prefab under the first Canvas found and adds this component. Start then runs the
 * LoadScene coroutine, which holds activation back and steps the bar and the moving effect by 1%
 * per frame. Only at 100% does it let the scene activate, destroy itself and run the callback
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
    /// <summary>
    /// Static so the entry points can set the target before a UILoading instance exists and runs
    /// Start.
    /// </summary>
    private static string m_LoadingSceneName = "GameStart";

    private AsyncOperation m_pAsyncOperation;

    private Text m_pProgressText;
    private Image m_pProgressImage;

    private Transform m_pFish;

    /// <summary>
    /// Replaced in Start by the bar width; each 1% step moves the effect one hundredth of it, so
    /// 100 steps cover the full bar.
    /// </summary>
    private float m_fProgressLength = 100f;

    private static Action m_pCallback;

    void Start()
    {
        m_pProgressText = transform.Find("loading/PercentText").GetComponent<Text>();
        m_pProgressImage = transform.Find("loading/Image").GetComponent<Image>();
        m_pFish = transform.Find("loading/effect");

        m_fProgressLength = m_pProgressImage.GetComponent<RectTransform>().sizeDelta.x;

        StartCoroutine(LoadScene());
    }

    void OnDestroy()
    {
        Debug.Log("Destroy Loading Scene");
    }

    IEnumerator LoadScene()
    {
        int targetProgress = 0;
        int currentProgress = 0;

        RefreshProgress(currentProgress);

        yield return new WaitForEndOfFrame();


        m_pAsyncOperation = Application.LoadLevelAsync(m_LoadingSceneName);
        //进入场景前不要立刻激活，进入场景前会有一顿卡顿。
        m_pAsyncOperation.allowSceneActivation = false;

        targetProgress = 90;
        // With activation held back, Unity stops the reported progress at 0.9, so this loop ends
        // once loading is done. The displayed value reaches 90 after 90 frames, and then the loop
        // only waits for the load.
        while (m_pAsyncOperation.progress < 0.9f)
        {
            while (currentProgress < targetProgress)
            {
                currentProgress++;
                m_pFish.localPosition += Vector3.right * m_fProgressLength * 0.01f;
                RefreshProgress(currentProgress);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        targetProgress = 100;
        while (currentProgress < targetProgress)
        {
            currentProgress++;
            m_pFish.localPosition += Vector3.right * m_fProgressLength * 0.01f;
            RefreshProgress(currentProgress);
            yield return new WaitForEndOfFrame();
        }

        // The scene switches only after the bar shows 100%, not as soon as loading finishes.
        m_pAsyncOperation.allowSceneActivation = true;

        // Destroy takes effect at the end of the frame, so the callback below still runs in this
        // frame.
        Destroy(gameObject);

        if (m_pCallback != null)
        {
            m_pCallback();
            // Cleared so a later load that passes no callback does not run this one again.
            m_pCallback = null;
        }
    }

    void RefreshProgress(int progress)
    {
        m_pProgressImage.fillAmount = progress / 100f;
        m_pProgressText.text = progress + "%";
    }

    public static void LoadNewSceneIndependen(string strSceneName, Action pCallback = null)
    {
        m_pCallback = pCallback;
        m_LoadingSceneName = strSceneName;
        Application.LoadLevel("Loading");
    }

    public static void LoadNewScene(string strSceneName, Action pCallback = null)
    {
        m_LoadingSceneName = strSceneName;
        m_pCallback = pCallback;

        GameObject uiLoadingGo = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Loading");
        uiLoadingGo.transform.SetParent(GameObject.FindObjectOfType<Canvas>().transform, false);
        uiLoadingGo.AddComponent<UILoading>();
    }
}

/*
 * Loads scenes behind an animated curtain. Load resets the time scale, slides the panel parts in,
 * and when that finishes raises OnStartLoadScene and starts an async load held back from
 * activation for waitTime seconds. Meanwhile LateUpdate fills the progress bar, mostly from
 * elapsed time over waitTime. Once activation completes the parts slide out again, and if the
 * async call returned no operation the scene is loaded synchronously instead.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class UILoadingPanel : MonoBehaviour
{
    const float fxTime = 0.2f;
    
    public static UILoadingPanel inst { get; private set; }

    /// <summary>
    /// Uses scaled time; Load sets timeScale to 1 first, so it advances at normal speed while
    /// loading.
    /// </summary>
    public static float RealTime
    {
        get
        {
            return Time.time;
        }
    }

    [SerializeField] GameObject panel;
    [SerializeField] Slider progressBar;
    [SerializeField] float waitTime = 2.0f; // искусственное ожидание при достижении 0.9

    AsyncOperation _asyncOperation;
    string _loadSceneName;
    float _timeStartLoad;

    public UnityEvent OnStartLoadScene;

    void Awake()
    {
        // The first instance keeps inst; later ones skip setup and leave their panel as it is.
        if (inst != null) return;
        inst = this;
        panel.SetActive(false);
    }

    public void Load(string sceneName)
    {
        Time.timeScale = 1;
        ProcessDelay.Clear();

        // стартуем лоадер 
        _loadSceneName = sceneName;

        // плавно показаваем панель
        RefreshProgress(0);
        ShowLoadFx(OnShowCompletePanel);
    }

    void OnShowCompletePanel()
    {
        // Timing starts only after the curtain is in, so waitTime counts from here.
        _timeStartLoad = RealTime;

        // для юи уровня что бы отключить лишнее
        OnStartLoadScene.Invoke();

        StartCoroutine(_LoadSceneProcess());
    }

    IEnumerator _LoadSceneProcess()
    {
        // стартаем процесс
        _asyncOperation = SceneManager.LoadSceneAsync(_loadSceneName);

        // пока грузимся
        if (_asyncOperation != null)
        {
            // With activation held, Unity stops the operation's progress at 0.9 until
            // allowSceneActivation is set.
            _asyncOperation.allowSceneActivation = false;
        }


        // The hold always lasts waitTime, however fast the loading is.
        yield return new WaitForSeconds(waitTime);

        if (_asyncOperation != null)
        {
            _asyncOperation.allowSceneActivation = true;
        }
        
        while (_asyncOperation != null && !_asyncOperation.isDone)
        {
            yield return null;
        }


        // закрываем по анимацию
        if (_asyncOperation != null)
        {
            _asyncOperation = null;
        }
        else
        {
            SceneManager.LoadScene(_loadSceneName);
        }
        HideLoadFx(null, fxTime);
    }

    void LateUpdate()
    {
        // замедлаянем прогресс 
        if (panel.activeSelf && _asyncOperation != null)
        {
            // проверяем что шкала не пресекает реальный предел
            float scale = Mathf.Clamp01((RealTime - _timeStartLoad) / waitTime);

            // Shows real progress while it lags behind elapsed time and is not the 0.9 hold value,
            // and elapsed time otherwise. With waitTime 2 and 1 s elapsed, scale is 0.5: a real
            // progress of 0.3 is shown as 0.3, while 0.9 is shown as 0.5.
            if (_asyncOperation.progress < scale && _asyncOperation.progress != 0.9f)
            {
                RefreshProgress(_asyncOperation.progress);
            }
            else
            {
                RefreshProgress(scale);
            }
        }
    }

    void RefreshProgress(float progress)
    {
        if (progressBar != null)
        {
            progressBar.value = progress;
        }
    }

	#region fx
    /// <summary>
    /// Plays the sound, activates the panel, then slides "right" and "hint" in from 1.5 screen
    /// widths and "progress" and "left" from half a screen to the left. Each move lasts fxTime, and
    /// a final empty effect of fxTime calls the callback.
    /// </summary>
    void ShowLoadFx(System.Action OnCompleteCallback)
    {
        Vector2 vFrom = panel.transform.position;
        Vector2 vTo = vFrom;


        var func = Fx.Transitions.easeOut;
        Fx.EffectProc ei = Fx.FxManager.GetEffectProc(panel);
        ei.ClearEffects();
        ei.unscaled = true;

        ei.AddEffect(new Fx.FxPlaySound(0, "pre_start_panel_flap"));
        ei.AddEffect(new Fx.FxTurnActive(panel, 0, true) { isNext = true });

        vFrom.x = Screen.width * 1.5f; ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "right", from = vFrom, to = vTo, isNext = true, transitionFunction = func });
        ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "hint", from = vFrom, to = vTo, isNext = true, transitionFunction = func });

        vFrom.x = -Screen.width * 0.5f; ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "progress", from = vFrom, to = vTo, isNext = true, transitionFunction = func });
        ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "left", from = vFrom, to = vTo, isNext = true, transitionFunction = func });

        ei.AddEffect(new Fx.Effect(null, fxTime) { onComplete = OnCompleteCallback });
        ei.UpdateEffects(0);
    }

    /// <summary>
    /// Mirrors ShowLoadFx with easeIn, sliding the parts out to the same offscreen positions, then
    /// deactivates the panel and calls the callback.
    /// </summary>
    void HideLoadFx(System.Action OnCompleteCallback, float fxTime)
    {
        Vector2 vFrom = panel.transform.position;
        Vector2 vTo = vFrom;

        Fx.EffectProc ei = Fx.FxManager.GetEffectProc(panel);
        ei.ClearEffects();
        ei.unscaled = true;

        ei.AddEffect(new Fx.FxPlaySound(0, "pre_start_panel_flap"));

        var func = Fx.Transitions.easeIn;
        vTo.x = -Screen.width * 0.5f; ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "progress", from = vFrom, to = vTo, isNext = true, transitionFunction = func });
        ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "left", from = vFrom, to = vTo, isNext = true, transitionFunction = func });

        vTo.x = Screen.width * 1.5f; ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "right", from = vFrom, to = vTo, isNext = true, transitionFunction = func });
        ei.AddEffect(new Fx.FxMove(panel, fxTime) { targetName = "hint", from = vFrom, to = vTo, isNext = false, transitionFunction = func });
        
        ei.AddEffect(new Fx.FxTurnActive(panel, 0, false) { onComplete = OnCompleteCallback });
        ei.UpdateEffects(0);
    }
	#endregion
}

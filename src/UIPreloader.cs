/*
 * Runs the loading screen: Start loads the comics or map scene in the background with activation
 * held back, and Init brings up server, social and cached level data. Update fills the bar over at
 * least waitTime seconds. Once that time has passed and Init is done, it activates the scene or,
 * with canWaitClick, swaps the bar for a play button. Orientation changes switch layout roots and
 * rebind the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class UIPreloader : MonoBehaviour {

  AsyncOperation _asyncOperation;
  float _timer;
  string _loadedSceneName = string.Empty;

  public float waitTime = 2;

  bool _isInit;

  Slider _progressBar;

  public GameObject playBtn;
  public bool canWaitClick;

  public GameObject Landscape;
  public GameObject Portrait;

  void OnEnable()
  {
    ScreenOrientationsController.OnChangeOrientation += OnChangeOrientation;
  }

  void OnDisable()
  {
    ScreenOrientationsController.OnChangeOrientation -= OnChangeOrientation;
  }

  void OnChangeOrientation(ScreenOrient screenOrient)
  {
    Landscape.SetActive(!ScreenOrientationsController.isPortrait);
    Portrait.SetActive(ScreenOrientationsController.isPortrait);

    var root = ScreenOrientationsController.isPortrait ? Portrait : Landscape;
    bool isActive = true;
    if(_progressBar)
    {
      isActive = _progressBar.gameObject.activeSelf;
    }
    // Each layout root has its own "progress" slider; the old one's visibility is carried over so
    // a hidden bar stays hidden after rotating.
    var progressTr = root.transform.Find("progress");
    if(progressTr)
    {
      _progressBar = progressTr.GetComponent<Slider>();
    }
    if(_progressBar)
    {
      _progressBar.gameObject.SetActive(isActive);
    }

    Update();
  }

  void Start()
  {
    bool canShowComics = GameSave.inst.canShowStartComics;
    _loadedSceneName = canShowComics ? "ComicsStart" : "Map";

    _asyncOperation = SceneManager.LoadSceneAsync(_loadedSceneName);
    if (_asyncOperation != null) _asyncOperation.allowSceneActivation = false;

    playBtn.SetActive(false);

    // Called before the first Update so _progressBar is already bound when Update reads it.
    OnChangeOrientation(ScreenOrientationsController.curScreenOrientation);
    StartCoroutine(Init());
  }

  IEnumerator Init()
  {
    yield return SweetHouseServer.inst.CheckConnect();
    if (SweetHouseServer.inst.isOnline)
    {
      yield return SweetHouseServer.inst.LoadUpdate();

      yield return SweetHouseServer.inst.Init();

      yield return SocialManager.inst.Init();
    }
    _isInit = true;

    LevelManager.inst.LoadFromCash();
  }

  void Update()
  {
    _timer = Mathf.Min(_timer + Time.deltaTime, waitTime);
    float t = _timer / waitTime;
    var isComplete = _timer >= waitTime && _isInit;
    // Unity holds async progress at 0.9 while activation is blocked, so the bar only waits on
    // loading below that. Example: waitTime 2 and 1 s elapsed give t 0.5; with progress 0.3 the
    // bar shows 0.3 and completion is withheld.
    if (_asyncOperation != null && _asyncOperation.progress < t && _asyncOperation.progress < 0.9f)
    {
      _progressBar.value = _asyncOperation.progress;
      isComplete = false;
    }
    else
    {
      _progressBar.value = t;
    }

    if(isComplete)
    {
      if(!canWaitClick)
      {
        StartScene();
      }
      else if(!playBtn.activeSelf)
      {
        playBtn.SetActive(true);
        _progressBar.gameObject.SetActive(false);
      }
    }   
  }

  public void OnClickPlayBtn()
  {
    StartScene();
    // Cleared so a later launch picks the map scene in Start.
    GameSave.inst.canShowStartComics = false;
  }

  void StartScene()
  {
    if (_asyncOperation != null)
      _asyncOperation.allowSceneActivation = true;
    else
      SceneManager.LoadScene(_loadedSceneName);
  }
}

/*
 * Shows and hides a map panel through a static instance, using one of three orientation variants.
 * Show, Hide and HideAll toggle the current variant and play its animator states when present;
 * OnChangeOrientation swaps the variant and its animator.
 */
using UnityEngine;

public class UIMapMainPanel : MonoBehaviour
{
    public static UIMapMainPanel inst { get; private set; }
    /// <summary>
    /// Returns MobileLandscape, so orientation changes switch MobileLandscape and never the
    /// Landscape field.
    /// </summary>
    public GameObject LandscapeGO {get { return MobileLandscape; }}

    public GameObject Landscape;
    public GameObject Portrait;
    public GameObject MobileLandscape;

    /// <summary>
    /// Stays null until OnChangeOrientation runs, so before then the panel toggles without
    /// animation.
    /// </summary>
    private Animator _animator;
    private GameObject _curOrientObj;

    private bool _visible = true;

    private void Awake()
    {
        inst = this;

        MobileLandscape.SetActive(false);
        Landscape.SetActive(false);
        Portrait.SetActive(false);

        _visible = false;

        _curOrientObj = Portrait;
        _curOrientObj.SetActive(_visible);
    }

    private void Start()
    {
    }

    public void StartShow()
    {
        UIPlayerPanel.current.Show();
        Show();
    }

    public void Show()
    {
        if (_visible || PanelManager.focus || PanelManager.haveQueue) return;
        _visible = true;
        _curOrientObj.SetActive(_visible);
        if (_animator) _animator.Play("show");
    }

    public void Hide()
    {
        if (!_visible) return;

        _visible = false;

        // With an animator the object stays active and the "hide" state hides it; HideAll instead
        // deactivates the object in every case.
        if (_animator) _animator.Play("hide");
        else _curOrientObj.SetActive(_visible);
    }

    public void HideAll()
    {
        _visible = false;
        if (_animator) _animator.Play("hide");
        _curOrientObj.SetActive(_visible);
    }

    void OnChangeOrientation(ScreenOrient orientation)
    {
        Portrait.SetActive(orientation == ScreenOrient.Portrait || orientation == ScreenOrient.iPadPortrait);
        LandscapeGO.SetActive(orientation == ScreenOrient.Landscape || orientation == ScreenOrient.iPadLandscape);

        // If neither orientation matches, Portrait is inactive and LandscapeGO becomes current.
        _curOrientObj = Portrait.activeSelf ? Portrait : LandscapeGO;
        _animator = _curOrientObj.GetComponent<Animator>();

        if (_animator)
        {
            if (_visible)
            {
                _animator.Play("normal");
            }
            else
            {
                _animator.Play("hide");

                // Advances the animator ten steps of Time.maximumDeltaTime so the hide state moves
                // forward now instead of over later frames.
                for (int i = 0; i < 10; i++)
                    _animator.Update(Time.maximumDeltaTime);
            }
        }
        else _curOrientObj.SetActive(_visible);
    }}

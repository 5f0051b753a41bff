/*
 * Shows the level's remaining moves from Level.current.stepsReq and refreshes on its OnChange. A
 * change of one step updates the label at once. Larger jumps count the shown value toward the new
 * one a step every 0.2s, with a sound each tick, then replay EndEffect. The Animator pulses at 3
 * or fewer moves left and plays "trigger" on each label update.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStepsCounter : MonoBehaviour
{
    public static UIStepsCounter inst { get; private set; }

    public Text stepText;
    public GameObject EndEffect;
    private Animator _animator;
    private Requirement _stepReq;

    private float _prevValue;
    private float _curValue;
    private bool _isRegister;

    void OnEnable()
    {
        // -1 marks no shown value yet, so the first Refresh displays directly instead of counting.
        _prevValue = -1;
        RegeisterCallback();
        inst = this;
        EndEffect.SetActive(false);
    }

    void OnDisable()
    {
        UnregisterCallback();
    }

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    void Start()
    {

        RegeisterCallback();
        inst = this;
    }

    private void RegeisterCallback()
    {
        // Both OnEnable and Start call this; if Level.current was not set at enable, Start
        // retries, and _isRegister prevents a double subscription.
        if (_stepReq == null && Level.current)
            _stepReq = Level.current.stepsReq;
        if (_stepReq != null && !_isRegister)
        {
            _isRegister = true;
            _stepReq.OnChange += Refresh;
            Refresh(_stepReq);
        }
    }

    private void UnregisterCallback()
    {
        if (_stepReq != null)
        {
            _isRegister = false;
            _stepReq.OnChange -= Refresh;
        }
    }

    void Refresh(Requirement req)
    {
        _curValue = req.leftVal;

        if (_animator)
        {
            _animator.SetBool("pulse", req.leftVal <= 3);
        }

        if (_prevValue == -1)
        {
            _prevValue = _curValue;
        }

        // Example: shown 10, new 15 gives a gap of 5, so the label ticks 11 to 15. CancelInvoke
        // stops any earlier countdown first.
        if (Mathf.Abs(_prevValue - _curValue) > 1)
        {
            CancelInvoke("RefreshCount");
            RefreshCount();
        }
        else
        {
            _prevValue = _curValue;
            RefreshText();
        }
    }

    private void RefreshText()
    {
        TriggerAnim();
        if (stepText)
        {
            stepText.text = _prevValue.ToString();
        }
    }

    private void RefreshCount()
    {
        GameSfx.StepInc();
        if (_prevValue != _curValue)
        {
            if (_prevValue < _curValue)
            {
                _prevValue++;
            }
            else
            {
                _prevValue--;
            }

            if (_prevValue != _curValue)
            {
                Invoke("RefreshCount", 0.2f);
            }
            else
            {
                // Turning EndEffect off and on restarts it when the count lands.
                EndEffect.SetActive(false);
                EndEffect.SetActive(true);
            }
        }
        // The label shows _prevValue, the intermediate count, not the target.
        RefreshText();
    }

    private void TriggerAnim()
    {
        if (_animator)
        {
            _animator.Play("trigger");
        }
    }
}

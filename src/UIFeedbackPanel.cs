/*
 * Collects a star rating and free text, sends them through SweetHouseServer.inst.SendFeedbackMail,
 * and shows a wait panel until a success or failure callback arrives. The rating is sent as a
 * bracketed run of asterisks built from _curStars, which OnClickStars sets and ShowStars mirrors
 * on the star children. On success the input is cleared and a "msg_sended" message is shown; on
 * failure or wait timeout a "no_internet" message is queued.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFeedbackPanel : UIBasePanel
{
    public InputField input;
    public Transform stars;

    /// <summary>
    /// -1 means no star has been chosen yet, so Send then builds an empty "[]" rating.
    /// </summary>
    int _curStars = -1;

    public static UIFeedbackPanel inst { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    void Start()
    {
        input.text = string.Empty;
    }

    public void Send()
    {
        // ставим оценку
        string starsSign = "";

        // One asterisk per index up to and including _curStars, so index 2 gives "[***]".
        for (int i = 0; i <= _curStars; i++)
        {
            starsSign += '*';
        }

        // шлем смс
        if(SweetHouseServer.inst)
        {
            SweetHouseServer.inst.SendFeedbackMail
            (
                "[" + starsSign + "]",
                input.text,
                OnSendSuccess,
                OnSendFail
            );
        }

        // ждем тип 
        UIWaitPanel.inst.ShowWait(15, OnSendFail);
    }

    /// <summary>
    /// Serves both as the server failure callback and as the wait panel's timeout callback, so it
    /// cancels the wait before hiding it.
    /// </summary>
    void OnSendFail()
    {
        // вырубаем про вайт
        UIWaitPanel.inst.CancelWait();
        UIWaitPanel.inst.Hide();

        // пишем в очереди
        UIMsgPanel.inst.ShowQueue();
        UIMsgPanel.inst.Set("MSG", "no_internet",  null);
    }

    void OnSendSuccess(string text)
    {
        UIWaitPanel.inst.CancelWait();
        
        UIWaitPanel.inst.Hide();

        UIMsgPanel.inst.ShowSwap();
        UIMsgPanel.inst.Set("MSG", "msg_sended", null);

        input.text = string.Empty;
        
    }


    private void ShowStars(int starIndex)
    {
        for (int i = 0; i < stars.childCount; i++)
        {
            Transform star = stars.GetChild(i);
            // Child i stays visible for every i up to starIndex, so clicking star index 2 lights three
            // stars.
            star.gameObject.SetActive((starIndex>=i));
        }
    }

    public void OnClickStars(int starIndex)
    {
        _curStars = starIndex;
        ShowStars(_curStars);
    }
}

/*
 * Sends a support title and body through SweetHouseServer and shows a wait panel with a 15 timeout
 * whose expiry calls the same failure handler. Success or failure cancels the wait and shows a
 * message; success also clears both fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISupportPanel : UIBasePanel
{
    public InputField txtTile;
    public InputField txtBody;

    private void ResetText()
    {
		txtBody.text = string.Empty;
		txtTile.text = string.Empty;
    }

    public void Send()
    {
        if (SweetHouseServer.inst)
            SweetHouseServer.inst.SendSupportMail(txtTile.text, txtBody.text, OnSendSuccess, OnSendFail);
        // The wait is shown even without a server instance, in which case only the timeout ends
        // it.
        UIWaitPanel.inst.ShowWait(15, OnSendFail);
    }

    private void OnSendFail()
    {
        UIWaitPanel.inst.CancelWait();
        UIWaitPanel.inst.Hide();
        UIMsgPanel.inst.ShowQueue();
        UIMsgPanel.inst.Set("MSG", "no_internet");
    }

    private void OnSendSuccess(string text)
    {
        UIWaitPanel.inst.CancelWait();
        UIWaitPanel.inst.Hide();
        UIMsgPanel.inst.ShowSwap();
        UIMsgPanel.inst.Set("MSG", "msg_sended");
        ResetText();
    }
}

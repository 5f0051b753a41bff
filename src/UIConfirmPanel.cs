/*
 * Confirmation dialog: ShowConfirm stores both button callbacks before calling ShowQueue, each
 * button runs its callback or else hides the panel, and SetBody fills the localized body template.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConfirmPanel : UIBasePanel {
    public System.Action OkCallback;
    public System.Action CancelCallback;

    public Text textTile;
    public Text textBody;

    public void ShowConfirm(System.Action okCallback, System.Action cancelCallback) {

        OkCallback = okCallback;
        CancelCallback = cancelCallback;

        ShowQueue();
    }

    public void OnOkClick()
    {
        // A given callback replaces the default Hide, so the panel stays open unless the callback
        // closes it.
        if (OkCallback != null)
        {
            OkCallback();
        }
        else
        {
            Hide();
        }
    }

    public void OnCancelClick()
    {
        if (CancelCallback != null)
        {
            CancelCallback();
        }
        else
        {
            Hide();
        }
    }

    public void SetBody(params object[] args)
    {
        // With no body Text or no Localize component, the call does nothing.
        if (textBody)
        {
			var localize = textBody.GetComponent<I2.Loc.Localize>();
			if (localize) {
				// The translated term is a format template; args fill its {0}, {1} placeholders in
				// order.
				textBody.text = string.Format(I2.Loc.ScriptLocalization.Get(localize.Term), args);
			}
		}
    }
}

/*
 * Queued confirmation panel: OK hides it and then runs the stored action, while cancel or back
 * swaps to the pause panel.
 */
using UnityEngine;
using System;

public class UILoseLifePanel : UIBasePanel 
{
	public Action callback;

	public void ShowConfirm(Action callback)
	{
		this.callback = callback;
		base.ShowQueue();
	}
	
	public void OnOkClick()
	{
		Hide();
		if(callback != null) callback();
	}
	
	public void OnCancelClick()
	{
		GameUI.current.PausePanel.ShowSwap();
	}
	
	protected override void OnKeyBack() {OnCancelClick();}
}

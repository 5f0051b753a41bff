/*
 * Out-of-moves panel: buying steps hides it and the player panel, or queues the no-coins message
 * on failure. Closing spills the field and shows the summary after configured delays.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOutStepsPanel : UIBasePanel 
{
	public Text textCount;
	public Text textPrice;
	
	public void OnBuyStepsClick()
	{
		if(Level.current.TryAddSteps())
		{
			Hide();
			
			if(UIPlayerPanel.current)
				UIPlayerPanel.current.Hide();
		}
		else PanelManager.GetPanel("MsgNoCoins").ShowQueue();
	}
	
	public void OnClickClose()
	{
		if(UIPlayerPanel.current)
			UIPlayerPanel.current.Hide();
		
		Hide();
		
		GameSfx.SpillField();
		ProcessDelay.Cell(FindObjectOfType<Match3.Match3Logic>().SpillField, Params.inst.spillFieldDelay);
		
		ProcessDelay.Cell(GameUI.current.SummaryPanel.Show, Params.inst.summaryShowDelay);
	}
	
	protected override void OnKeyBack() { OnClickClose(); }
	
	/// <summary>
	/// The player panel follows 0.25 s after this panel begins showing.
	/// </summary>
	protected override void OnShow() 
	{
		base.OnShow();
		
		if(UIPlayerPanel.current)
			ProcessDelay.Cell(UIPlayerPanel.current.Show, 0.25f);
		
		textCount.text = "+" + Params.inst.stepsAddOfBuy;
		textPrice.text = Params.inst.priceSteps.ToString();
	}
	protected override void OnHide() {base.OnHide();}
}

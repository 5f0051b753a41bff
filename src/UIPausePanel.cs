/*
 * Pause panel that mirrors sound settings to its toggles, resumes the level on close or back, and
 * confirms either an exit to the map or a replay.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPausePanel : UIBasePanel 
{
	public Toggle musicToggle;
	public Toggle sfxToggle;
	public Toggle fullscreenToggle;

	protected override void OnShow() 
	{
		base.OnShow();
		
		// Toggles show the on state, so the mute flags are inverted in both directions.
		musicToggle.isOn = !GameSave.inst.musicMute;
		sfxToggle.isOn = !GameSave.inst.sfxMute;
		
		if(fullscreenToggle)
			fullscreenToggle.isOn = GameSave.inst.fullScreen;
	}
	
	public void ToggleMusic(bool value)
	{
		GameSave.inst.musicMute = !value;
	}
	
	public void ToggleSfx(bool value)
	{
		GameSave.inst.sfxMute = !value;
	}
	
	public void ToggleFullscreen(bool value)
	{
		GameSave.inst.fullScreen = value;
	}
	
	protected override void OnKeyBack() {Resume();}
	
	public void Resume()
	{
		Hide();
		Level.current.Pause(false);
	}
	
	public void OnClickExitBtn()
	{
		UIConfirmPanel msg = PanelManager.GetPanel("ExitConfirmPanel") as UIConfirmPanel;
		if(msg)
		{
			msg.ShowConfirm(ExitMap, null);
		}
	}
	
	void ExitMap()
	{
		// Level numbers sent to analytics are one-based.
		GameAnalytics.SendQuitLevel(Level.current.index + 1, GameSave.inst.GetLevelTryCount(Level.current.index), (int)Level.current.stepsReq.val, Level.current.buyStepsCount);
		Hide();
		GameController.GotoMap();
	}
	
	void Replay()
	{
		// Replay needs two lives; with fewer, the map opens flagged as out of lives.
		if(GameSave.inst.numLife >= 2)
		{
			Hide();
			GameController.GotoGame();
		}
		else
		{
			MapUI.isLifesOut = true;
			GameController.GotoMap();
		}
	}
	
	public void OnClickReplayBtn()
	{
		// With no t_steps counted, replay restarts at once without the life-loss confirmation.
		if(GameStatistic.inst.GetStatValue("t_steps") > 0)
		{
			GameUI.current.LosLifePanel.ShowConfirm(Replay);
		}
		else 
		{
			Hide();
			GameController.GotoGame();
		}
	}
}

using UnityEngine;
using System.Collections;
#if UNITY_IOS || UNITY_IPHONE
using UnityEngine.iOS;
#endif

public class UIMsgIOSConfirmNotifPanel : UIBasePanel
{
	private static UIMsgIOSConfirmNotifPanel _inst;

	bool _isSecond;
    protected override void Awake()
    {
        base.Awake();
        _inst = this;
    }

    public static bool Check()
    {
        return false;
	}
	
	public static bool CheckPayWall()
	{
    	return false;
	}

    protected override void OnHide()
    {
        base.OnHide();
    }
    
    protected override void OnHideComplete ()
    {
        base.OnHideComplete();
        
        UIMapMainPanel.inst.StartShow();
        
        GameAnalytics.inst.StartCoroutine(WaitAndSendAnalitics());
    }
    
    IEnumerator WaitAndSendAnalitics()
    {
        yield return new WaitForSeconds(20f);
        
        SendAnalitics();
    }

    void SendAnalitics()
    {
    }

    public static bool IsEnabledNotification()
    {
		return false;
    }
}

using UnityEngine;
using UnityEngine.UI;

public class UITextUserName : MonoBehaviour
{
    public Text text;

    private void Awake()
    {
        if (text == null)
            text = GetComponent<Text>();
    }
    void OnEnable ()
    {
        // This subscribes only while enabled, so name changes made while hidden are missed until
        // Start runs or the next change arrives.
        UsersController.OnChangeUserEvent += OnChangeUserName;
    }

    void OnDisable()
    {
        UsersController.OnChangeUserEvent -= OnChangeUserName;
    }

    void Start()
    {
        // Start shows the current name, since the event fires only on changes.
        OnChangeUserName(UsersController.currentUserName);
    }
	
	void OnChangeUserName (string userName)
	{
        if (text != null)
        {
            text.text = userName;
        }
	}
}

/*
 * Copies UsersController.currentUserName into a Text, defaulting to this object's Text, and
 * updates on OnChangeUserEvent while enabled.
 */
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
        // Subscribes only while enabled, so the current name is shown again on each enable.
        UsersController.OnChangeUserEvent += OnChangeUserName;
        OnChangeUserName(UsersController.currentUserName);
    }

    void OnDisable()
    {
        UsersController.OnChangeUserEvent -= OnChangeUserName;
    }

    void Start()
    {
        OnChangeUserName(UsersController.currentUserName);
    }
	
	void OnChangeUserName (string userName)
	{
        // A missing Text makes every update a no-op.
        if (text != null)
        {
            text.text = userName;
        }
	}
}

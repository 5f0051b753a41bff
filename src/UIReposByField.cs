/*
 * Copies the position and/or scale of the object named "GameField" onto this one at Start and in
 * OnChangeOrientation; nothing changes if that object is absent.
 */
using UnityEngine;

public class UIReposByField : MonoBehaviour {

  public bool position = true;
  public bool scale = true;

	void Start()
  {
    Reposition();
  }

  void Reposition()
  {
    var gameField = GameObject.Find("GameField");
    if(gameField)
    {
      if (this.position)
        this.transform.position = gameField.transform.position;
      if (this.scale)
        this.transform.localScale = gameField.transform.localScale;
    }
  }

  void OnChangeOrientation(ScreenOrient orientation)
  {
    Reposition();
  }
}

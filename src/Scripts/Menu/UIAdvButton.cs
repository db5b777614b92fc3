using UnityEngine;

//кнопка меню: действие в MenuControl, состояния дочерними спрайтами spNew, spLocked, spSelected, spDone
public class UIAdvButton : MonoBehaviour {

	public string					buttonAction = "";	//что делает MenuControl.ButtonAction
	public Object					obj;				//Level или MotoControl
	public int						number;				//номер трюка
	public int						selectorGroup;		//выбрана одна кнопка группы; 0 - без группы
	public UILabel					lbText;
	public UISprite					spSpinner;			//крутится, пока уровень грузится
	[HideInInspector]
	public bool						streaming;

	private bool					locked;
	private bool					done;				//куплено - повторно не нажимается

	void OnClick (){
		if (locked || done)
			return;
		if (selectorGroup != 0)
			SetSelected (true);
		Global.menuControl.ButtonAction (buttonAction, obj, number);
	}

	void OnHover (bool isOver){
		if (locked || done)
			return;
		if (isOver)
			Global.menuControl.ButtonOver (this, buttonAction);
		Global.menuControl.OnButtonOver (isOver);
	}

	void Show (string sprite, bool on){
		Transform t = transform.FindChild (sprite);
		if (t)
			t.GetComponent <UISprite>().enabled = on;
	}

	public void SetNew (bool on){
		Show ("spNew", on);
	}

	public void SetLocked (bool on){
		locked = on;
		Show ("spLocked", on);
	}

	public void SetDone (bool on){
		done = on;
		Show ("spDone", on);
	}

	public void SetSelected (bool on){
		if (on && selectorGroup != 0)
			foreach (UIAdvButton b in FindObjectsOfType (typeof (UIAdvButton)) as UIAdvButton[])
				if (b != this && b.selectorGroup == selectorGroup)
					b.SetSelected (false);
		Show ("spSelected", on);
	}

	public void SetStreaming (bool on){
		streaming = on;
		spSpinner.enabled = on;
	}
}

using UnityEngine;

//курсор меню - спрайт NGUI, идёт за мышью; Set меняет картинку, Clear возвращает обычную
public class stlUICursor : MonoBehaviour {

	static stlUICursor				instance;
	private UISprite				sprite;
	private string					normalSprite;

	void Awake (){
		instance = this;
		sprite = GetComponent <UISprite>();
		normalSprite = sprite.spriteName;
	}

	void Update (){
		//мышь от центра экрана, в пикселях UI
		transform.localPosition = new Vector3 (Input.mousePosition.x - Screen.width * 0.5f, Input.mousePosition.y - Screen.height * 0.5f, transform.localPosition.z);
	}

	public static void Set (string _sprite){
		instance.sprite.spriteName = _sprite;
	}

	public static void Clear (){
		instance.sprite.spriteName = instance.normalSprite;
	}
}

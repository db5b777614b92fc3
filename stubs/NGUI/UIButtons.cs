// Stand-in for NGUI's buttons (UIButtonColor, UIButton, UIImageButton, UIButtonMessage): they answer the OnHover and OnClick messages.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color hover = new Color (0.6f, 1f, 0.2f, 1f);
	UIWidget mWidget;
	Color mColor;
	bool mInit;

	// the colour when not hovered, taken from the widget on first use
	public Color defaultColor { get { Init (); return mColor; } set { Init (); mColor = value; } }

	void Init (){
		if (mInit) return;
		mInit = true;
		mWidget = GetComponentInChildren<UIWidget> ();
		if (mWidget != null) mColor = mWidget.color;
	}

	void Start (){
		Init ();
	}

	void OnHover (bool isOver){
		Init ();
		if (enabled && mWidget != null) mWidget.color = isOver ? hover : mColor;
	}
}

public class UIButton : UIButtonColor
{
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void OnHover (bool isOver){
		if (target == null) target = GetComponentInChildren<UISprite> ();
		if (enabled && target != null) target.spriteName = isOver ? hoverSprite : normalSprite;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick (){
		if (enabled && !string.IsNullOrEmpty (functionName))
			(target != null ? target : gameObject).SendMessage (functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

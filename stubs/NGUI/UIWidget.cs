// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UISlicedSprite): they keep their colour, text and sprite name and draw nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite
{
}

/*
 * Draws HUD text twice: on this TextMesh, and on a child "shadow" TextMesh offset down-right.
 * Colour is set at once or faded over real time, and the shadow's alpha is scaled by the text's
 * alpha. SetText can pulse the scale from 1.5 times back to base over half a second. All timing
 * reads realtimeSinceStartup, so it keeps running when timeScale is 0.
 */
using UnityEngine;

//текст HUD (TextMesh) с тенью - дочерним TextMesh "shadow"
public class TextWithShadow : MonoBehaviour {

	public Color					customColor = Color.white;	//цвет текста (последний заданный)
	public Color					shadowColor = new Color (0, 0, 0, 0.5f);
	public float					shadowStep = 0.02f;			//сдвиг тени на единицу
	[HideInInspector]
	public string					text = "";

	private TextMesh				mesh;
	private TextMesh				shadow;
	private Color					curColor;
	private Color					animFrom;
	private float					animStart = -1;
	private float					animTime;
	private Vector3					baseScale;
	private float					pulseStart = -1;

	void Awake (){
		mesh = GetComponent <TextMesh>();
		shadow = transform.FindChild ("shadow").GetComponent <TextMesh>();
		baseScale = transform.localScale;
		Apply (customColor);
	}

	void Update (){
		if (animStart >= 0){
			float k = animTime > 0 ? Mathf.Clamp01 ((Time.realtimeSinceStartup - animStart) / animTime) : 1;
			Apply (Color.Lerp (animFrom, customColor, k));
			if (k >= 1)
				animStart = -1;
		}
		//подскок текста после SetText (..., true)
		if (pulseStart >= 0){
			float k = Mathf.Clamp01 ((Time.realtimeSinceStartup - pulseStart) / 0.5f);
			// Example: 0.25 s after a pulse, k = 0.5 and the scale is 1.25 times baseScale.
			transform.localScale = baseScale * (1.5f - 0.5f * k);
			if (k >= 1)
				pulseStart = -1;
		}
	}

	//pulse - текст подскакивает; shadowShift - сдвиг тени в шагах
	public void SetText (string _text, bool pulse = false, int shadowShift = 1){
		text = _text;
		mesh.text = _text;
		shadow.text = _text;
		// With shadowShift 2 and shadowStep 0.02, the shadow sits at (0.04, -0.04, 0.04).
		shadow.transform.localPosition = new Vector3 (1, -1, 1) * (shadowShift * shadowStep);
		if (pulse)
			pulseStart = Time.realtimeSinceStartup;
	}

	public void SetColor (Color color){
		animStart = -1;
		customColor = color;
		Apply (color);
	}

	public void AnimColor (Color color, float time){
		// Fades from the colour shown now, so a new fade begun mid-fade continues without a jump.
		animFrom = curColor;
		customColor = color;
		animTime = time;
		animStart = Time.realtimeSinceStartup;
	}

	public void SetAnchor (TextAnchor anchor){
		mesh.anchor = anchor;
		shadow.anchor = anchor;
	}

	void Apply (Color color){
		curColor = color;
		renderer.material.color = color;
		Color s = shadowColor;
		// A shadow alpha of 0.5 under text at alpha 0.5 gives 0.25, so fading text fades its
		// shadow with it.
		s.a *= color.a;
		shadow.renderer.material.color = s;
	}
}

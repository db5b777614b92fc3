/*
 * Animates a menu panel's local position, scale, widget colour and widget alpha, each on its own
 * real-time clock eased by Step, so it runs even at timeScale 0. Open and Close slide between the
 * remembered open position and open plus offset. A close or fade-out that finishes deactivates the
 * object. A start of -1 marks an idle move, scale or colour channel, and Update advances only the
 * running ones.
 */
using UnityEngine;
using System.Collections.Generic;

//анимация панели NGUI: выезд, прозрачность, цвет, масштаб, позиция
//время реальное, чтобы меню работало и на паузе (timeScale 0)
public class Tween : MonoBehaviour {

	public float					tweenTime = 0.25f;		//время выезда и заезда
	public Vector3					offset;					//где стоит закрытая панель, от открытого места
	public bool						autoDisable = true;		//выключать панель, когда заехала
	[HideInInspector]
	public int						fading;					//1 появляется, -1 исчезает, 0 нет

	private bool					inited;
	private Vector3					openPos;
	private bool					closing;
	private float					moveStart = -1;
	private float					moveTime;
	private Vector3					moveFrom;
	private Vector3					moveTo;
	private float					scaleStart = -1;
	private float					scaleTime;
	private Vector3					scaleFrom;
	private Vector3					scaleTo;
	private float					colorStart = -1;
	private float					colorTime;
	private Color					colorFrom;
	private Color					colorTo;
	private float					fadeStart;
	private float					fadeTime;
	private float					fadeFrom;
	private float					alpha = 1;
	/// <summary>
	/// Each widget's own alpha, recorded while the panel is fully visible, so fades scale it and do
	/// not overwrite it.
	/// </summary>
	private Dictionary<UIWidget, float>	fullAlpha = new Dictionary<UIWidget, float> ();	//альфа виджетов у показанной панели

	void Init (){
		if (inited)
			return;
		inited = true;
		// The open position is taken on the first Open or Close, so the panel must stand at its
		// open place then.
		openPos = transform.localPosition;
	}

	//доля пройденного, с замедлением к концу
	float Step (float start, float time){
		// With zero time the step is complete at once; otherwise ease-out, e.g. half the time
		// gives 1 - 0.5*0.5 = 0.75.
		float k = time > 0 ? Mathf.Clamp01 ((Time.realtimeSinceStartup - start) / time) : 1;
		return 1 - (1 - k) * (1 - k);
	}

	void Update (){
		if (moveStart >= 0){
			float k = Step (moveStart, moveTime);
			transform.localPosition = Vector3.Lerp (moveFrom, moveTo, k);
			if (k >= 1){
				moveStart = -1;
				// Only Close sets closing, and any later MoveTo clears it, so a new move during
				// slide-out cancels the deactivation.
				if (closing && autoDisable)
					gameObject.SetActiveRecursively (false);
			}
		}
		if (scaleStart >= 0){
			float k = Step (scaleStart, scaleTime);
			transform.localScale = Vector3.Lerp (scaleFrom, scaleTo, k);
			if (k >= 1)
				scaleStart = -1;
		}
		if (colorStart >= 0){
			float k = Step (colorStart, colorTime);
			SetColor (Color.Lerp (colorFrom, colorTo, k));
			if (k >= 1)
				colorStart = -1;
		}
		UpdateFade ();
	}

	public void Open (){
		Init ();
		// Only an inactive panel jumps to the closed spot, so reopening during a slide-out carries
		// on from where it is.
		if (!gameObject.active)
			transform.localPosition = openPos + offset;
		gameObject.SetActiveRecursively (true);
		MoveTo (openPos, tweenTime);
	}

	public void Close (){
		Init ();
		if (!gameObject.active || closing)		//уже заезжает (HUD зовёт каждый кадр)
			return;
		MoveTo (openPos + offset, tweenTime);
		// Set after MoveTo, because MoveTo clears it.
		closing = true;
	}

	public void MoveTo (Vector3 pos, float time){
		closing = false;
		moveFrom = transform.localPosition;
		moveTo = pos;
		moveTime = time;
		moveStart = Time.realtimeSinceStartup;
	}

	public void ScaleTo (Vector3 scale, float time){
		scaleFrom = transform.localScale;
		scaleTo = scale;
		scaleTime = time;
		scaleStart = Time.realtimeSinceStartup;
	}

	public void ScaleFromTo (Vector3 from, Vector3 to, float time){
		transform.localScale = from;
		ScaleTo (to, time);
	}

	public void ColorTo (Color color, float time){
		// The start colour comes from the first child widget, but SetColor paints every child
		// widget.
		ColorFromTo (GetComponentInChildren <UIWidget>().color, color, time);
	}

	public void ColorFromTo (Color from, Color to, float time){
		SetColor (from);
		colorFrom = from;
		colorTo = to;
		colorTime = time;
		colorStart = Time.realtimeSinceStartup;
	}

	void SetColor (Color color){
		foreach (UIWidget w in GetComponentsInChildren <UIWidget>())
			w.color = color;
	}

	//out: исчезнуть (и выключиться), иначе включиться и появиться
	public void Fade (bool _out, float time){
		if (!gameObject.active){
			if (_out)
				return;
			gameObject.SetActiveRecursively (true);
			// A panel appearing from inactive starts transparent, and fadeFrom then reads this 0.
			SetAlpha (0);
		}
		fading = _out ? -1 : 1;
		// Starting from the current alpha lets a reversed fade continue without a jump.
		fadeFrom = alpha;
		fadeTime = time;
		fadeStart = Time.realtimeSinceStartup;
	}

	public void InstaFade (bool _out){
		Fade (_out, 0);
		// Zero time makes Step return 1, so the fade completes in this call.
		UpdateFade ();
	}

	void UpdateFade (){
		if (fading == 0)
			return;
		float k = Step (fadeStart, fadeTime);
		SetAlpha (Mathf.Lerp (fadeFrom, fading > 0 ? 1 : 0, k));
		if (k < 1)
			return;
		if (fading < 0)
			gameObject.SetActiveRecursively (false);
		fading = 0;
	}

	//альфа панели умножает собственную альфу каждого виджета
	void SetAlpha (float a){
		foreach (UIWidget w in GetComponentsInChildren <UIWidget>()){
			Color c = w.color;
			// E.g. a widget at 0.8 recorded while the panel is at 1 shows 0.4 at panel alpha 0.5;
			// a widget first met while the panel is below 1 is taken as 1.
			if (alpha >= 1 || !fullAlpha.ContainsKey (w))
				fullAlpha [w] = alpha >= 1 ? c.a : 1;	//впервые видна на гаснущей панели (копия): полная
			c.a = fullAlpha [w] * a;
			w.color = c;
		}
		alpha = a;
	}
}

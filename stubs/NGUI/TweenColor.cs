// Stand-in for NGUI's TweenColor: Play runs the widget's colour between from and to over duration, enabled while it plays.
using UnityEngine;

public class TweenColor : MonoBehaviour
{
	public Color from = Color.white;
	public Color to = Color.white;
	public float duration = 1f;
	UIWidget mWidget;
	float mFactor;
	float mDir = 1;

	public void Play (bool forward){
		mDir = forward ? 1 : -1;
		enabled = true;
	}

	void Update (){
		if (mWidget == null) mWidget = GetComponentInChildren<UIWidget> ();
		mFactor = Mathf.Clamp01 (mFactor + (duration > 0 ? mDir * Time.deltaTime / duration : mDir));
		if (mWidget != null) mWidget.color = Color.Lerp (from, to, mFactor);
		if (mFactor == (mDir > 0 ? 1 : 0)) enabled = false;
	}
}

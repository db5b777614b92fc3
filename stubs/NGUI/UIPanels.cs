// Stand-in for NGUI's UIRoot, UIScrollBar, UIDraggablePanel and UIDragPanelContents: they keep their settings and lay
// nothing out; the draggable panel follows its scroll bar.
using UnityEngine;

/// <summary>
/// This scales nothing, unlike NGUI, whose UIRoot scales the UI.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 800;
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue;
}

// scrolls its content to the vertical scroll bar's value: up by that part of its items' height
public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar verticalScrollBar;

	void Update (){
		if (!verticalScrollBar)
			return;
		float h = 0;
		for (int i = 0; i < transform.childCount; i++)
			h = Mathf.Max (h, -transform.GetChild (i).localPosition.y);
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3 (p.x, verticalScrollBar.scrollValue * h, p.z);
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

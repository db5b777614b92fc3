// Stand-in for NGUI's UIRoot, UIScrollBar, UIDraggablePanel and UIDragPanelContents: they keep their settings and lay nothing out.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 800;
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue;
}

public class UIDraggablePanel : MonoBehaviour
{
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

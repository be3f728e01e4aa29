// Replacement of the NGUI toolkit: UIGrid (lays its active children out in cells), UIDraggablePanel,
// and the list extension UIDraggablePanel2 with UIListItem (list items made from a template prefab).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update() {
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public void Reposition() {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list = list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();

		int x = 0, y = 0;
		foreach (Transform t in list) {
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIDraggablePanel : MonoBehaviour {
	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;

	// Moves the panel's contents: the panel object moves and its clip range moves back by as much.
	public void MoveRelative(Vector3 relative) { Shift(gameObject, relative); }

	public static void Shift(GameObject go, Vector3 relative) {
		go.transform.localPosition = go.transform.localPosition + relative;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel == null) return;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}
}

public class UIListItem {
	public GameObject Target;
}

public class UIDraggablePanel2 : UIDraggablePanel {
	public delegate void ChangeIndexDelegate(UIListItem item, int index);

	public GameObject TemplatePrefab;
	List<UIListItem> m_items = new List<UIListItem>();

	// One item per index, made from TemplatePrefab under the panel's grid; items left over from a longer
	// list are handed indexes past the end (the callers hide them). The grid then lays them out.
	public void Init(int count, ChangeIndexDelegate callback) {
		UIGrid grid = GetComponentInChildren<UIGrid>();
		GameObject parent = (grid != null) ? grid.gameObject : gameObject;
		while (m_items.Count < count) {
			UIListItem item = new UIListItem();
			item.Target = NGUITools.AddChild(parent, TemplatePrefab);
			m_items.Add(item);
		}
		for (int i = 0; i < m_items.Count; ++i) {
			if (callback != null) callback(m_items[i], i);
		}
		if (grid != null) grid.Reposition();
	}
}

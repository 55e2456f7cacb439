// Stand-in for NGUI (not available here): layout (UIGrid, UITable) and scrolling (UIDraggablePanel,
// UIDragPanelContents), with the members the game calls. Grids and tables place their children's local
// positions; a draggable panel only moves its own transform (no bounds are measured, nothing is clipped).
using System.Collections.Generic;
using UnityEngine;

/// <summary>What grids and tables share: Reposition places the children (active ones only when
/// hideInactive, by name when sorted); before the layout starts it is left to Start.</summary>
public abstract class NGUILayout : MonoBehaviour
{
	/// <summary>Order the children by name (else in child order).</summary>
	public bool sorted;
	public bool hideInactive = true;
	/// <summary>Set it to have the layout reposition in its next Update (a table: LateUpdate).</summary>
	public bool repositionNow;
	bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	protected void RepositionIfAsked()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeInHierarchy)
				children.Add(child);
		}
		if (sorted)
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		Place(children);
	}

	protected abstract void Place(List<Transform> children);
}

public class UIGrid : NGUILayout
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells in a line before the next line starts (0 = one line).</summary>
	public int maxPerLine;
	public float cellWidth = 200;
	public float cellHeight = 200;

	void Update()
	{
		RepositionIfAsked();
	}

	/// <summary>Puts the children in cells from the grid's origin: along x (Horizontal) or down y
	/// (Vertical), keeping each child's z.</summary>
	protected override void Place(List<Transform> children)
	{
		int x = 0, y = 0;
		foreach (var t in children)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
	}
}

public class UITable : NGUILayout
{
	public enum Direction { Down, Up }

	/// <summary>Cells in a row before the next row starts (0 = one row).</summary>
	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding;

	void LateUpdate()
	{
		RepositionIfAsked();
	}

	/// <summary>Puts the children in rows and columns sized to fit their widgets (the widest and tallest
	/// widget on or below each child), with padding around each cell.</summary>
	protected override void Place(List<Transform> children)
	{
		int perRow = columns > 0 ? columns : Mathf.Max(children.Count, 1);
		var widths = new float[perRow];
		var heights = new float[(children.Count + perRow - 1) / perRow];
		for (int i = 0; i < children.Count; i++)
			foreach (var widget in children[i].GetComponentsInChildren<UIWidget>())
			{
				widths[i % perRow] = System.Math.Max(widths[i % perRow], widget.width);
				heights[i / perRow] = System.Math.Max(heights[i / perRow], widget.height);
			}
		float top = 0;
		for (int row = 0; row < heights.Length; row++)
		{
			float left = 0;
			for (int column = 0; column < perRow && row * perRow + column < children.Count; column++)
			{
				var t = children[row * perRow + column];
				float y = top + padding.y;
				t.localPosition = new Vector3(left + padding.x, direction == Direction.Down ? -y : y, t.localPosition.z);
				left += widths[column] + padding.x * 2;
			}
			top += heights[row] + padding.y * 2;
		}
	}
}

/// <summary>A scrolled panel (NGUI 2): its transform moves against its clip area.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>The axes a drag moves along (x only by default).</summary>
	public Vector3 scale = new Vector3(1, 0, 0);
	Vector3 mStartPosition;
	bool mStartKnown;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Start()
	{
		Remember();
	}

	void Remember()
	{
		if (mStartKnown)
			return;
		mStartKnown = true;
		mStartPosition = transform.localPosition;
	}

	/// <summary>Scrolls back to the start (where the panel was when it started).</summary>
	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStartPosition;
	}

	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition = transform.localPosition + relative;
	}

	/// <summary>Keeps the contents inside the clip area; with no measured bounds nothing moves: false.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}
}

/// <summary>On a panel's contents: dragging them drags the panel (its own, or the first above it).</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnDrag(Vector2 delta)
	{
		if (draggablePanel == null)
			draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (enabled && draggablePanel != null)
			draggablePanel.MoveRelative(Vector3.Scale(new Vector3(delta.x, delta.y, 0), draggablePanel.scale));
	}
}

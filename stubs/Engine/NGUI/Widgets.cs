// Stand-in for NGUI (not available here): the widgets (UIWidget, UILabel, UISprite, UITexture) and the
// containers UIPanel and UIRoot, with the members the game calls. Nothing is drawn: a widget keeps its
// text, colour, size and depth in serialized fields, so Instantiate copies them.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>Size in pixels; NGUI keeps it at least 2.</summary>
	public int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; }
	}

	/// <summary>Drawing order among the widgets of a panel (higher is on top).</summary>
	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Sizes the widget to its content's pixel size; there is no art here, so the size stays.</summary>
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineCount;

	/// <summary>The text, with NGUI's [RRGGBB]...[-] colour markup kept as written; null is stored as "".</summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>Lines the label may show (0 = no limit).</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value < 0 ? 0 : value; }
	}
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	/// <summary>The name of the atlas sprite shown.</summary>
	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIWidget
{
}

/// <summary>Draws the widgets below it; here it only marks the panel's object.</summary>
public class UIPanel : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }
}

/// <summary>The root of an NGUI hierarchy (it scales the UI to the screen; nothing to do here).</summary>
public class UIRoot : MonoBehaviour
{
}

// Stand-in for NGUI (not available here): UICamera (event sending and selection, plus the entry points
// the host drives input through), buttons (UIButton, UIButtonMessage), UIInput, UIToggle,
// UIToggledObjects, UISlider and UIPopupList, with the members the game calls. Events are messages sent
// to the touched object, as NGUI's UICamera sends them: OnPress(true), OnPress(false), OnSelect, OnClick,
// OnDrag(delta).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>The touch (here always the mouse) that an event comes from; positions in screen pixels
	/// from the bottom left.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	/// <summary>A release closer than this many pixels to its press is a click.</summary>
	public const float mouseClickThreshold = 10;

	/// <summary>The touch being processed; null outside of events.</summary>
	public static MouseOrTouch currentTouch;

	static Camera mCurrentCamera;
	static GameObject mSelected;

	/// <summary>The camera that sends the UI events: that of the scene's UICamera.</summary>
	public static Camera currentCamera
	{
		get
		{
			if (mCurrentCamera == null)
			{
				var eventCamera = (UICamera)Object.FindObjectOfType(typeof(UICamera));
				mCurrentCamera = eventCamera == null ? null : eventCamera.GetComponent<Camera>();
			}
			return mCurrentCamera;
		}
		set { mCurrentCamera = value; }
	}

	/// <summary>The selected object (e.g. the input being typed in). Changing it sends OnSelect(false)
	/// to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
				return;
			var previous = mSelected;
			mSelected = value;
			Notify(previous, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	/// <summary>Sends the message to an active object's components (missing receivers are fine).</summary>
	public static void Notify(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static Vector2 ScreenCentre { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

	/// <summary>NGUI only hits active objects with an enabled collider; an object without one counts as hit.</summary>
	static bool Touchable(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
			return false;
		var collider = target.GetComponent<Collider>();
		return collider == null || collider.enabled;
	}

	static void Press(GameObject target)
	{
		currentTouch.pressed = target;
		Notify(target, "OnPress", true);
		if (selectedObject != target)
			selectedObject = null;
	}

	static void Release(GameObject target, bool click)
	{
		Notify(target, "OnPress", false);
		if (!click)
			return;
		selectedObject = target;
		Notify(target, "OnClick", null);
	}

	/// <summary>The host calls this: a mouse click on the target at the screen's centre. False when the
	/// target cannot be touched (missing, inactive or with a disabled collider).</summary>
	public static bool Click(GameObject target)
	{
		return Click(target, ScreenCentre);
	}

	/// <summary>The host calls this: a mouse click on the target at a screen position (currentTouch.pos).</summary>
	public static bool Click(GameObject target, Vector2 screenPosition)
	{
		if (!Touchable(target))
			return false;
		currentTouch = new MouseOrTouch { pos = screenPosition, lastPos = screenPosition, current = target };
		try
		{
			Press(target);
			Release(target, true);
		}
		finally
		{
			currentTouch = null;
		}
		return true;
	}

	/// <summary>The host calls this: press on the target at the screen's centre, move by delta (one OnDrag)
	/// and release; a move shorter than the click threshold also clicks.</summary>
	public static bool Drag(GameObject target, Vector2 delta)
	{
		return Drag(target, ScreenCentre, delta);
	}

	/// <summary>The host calls this: the same drag, starting at a screen position.</summary>
	public static bool Drag(GameObject target, Vector2 from, Vector2 delta)
	{
		if (!Touchable(target))
			return false;
		var touch = new MouseOrTouch { pos = from, lastPos = from, current = target };
		currentTouch = touch;
		try
		{
			Press(target);
			touch.pos = new Vector2(from.x + delta.x, from.y + delta.y);
			touch.delta = delta;
			touch.totalDelta = delta;
			touch.dragged = target;
			Notify(target, "OnDrag", delta);
			Release(target, delta.x * delta.x + delta.y * delta.y < mouseClickThreshold * mouseClickThreshold);
		}
		finally
		{
			currentTouch = null;
		}
		return true;
	}

	/// <summary>The host calls this to type into the target's UIInput: it selects the input, replaces its
	/// value with the text and, when asked, submits it as Enter does. It also sets a UIPopupList's value
	/// (choosing an item) or a UISlider's (a number 0..1). False when the target takes no text.</summary>
	public static bool Type(GameObject target, string text, bool submit)
	{
		if (!Touchable(target))
			return false;
		var input = target.GetComponent<UIInput>();
		if (input != null)
		{
			if (!input.enabled)
				return false;
			selectedObject = target;
			input.value = text;
			if (submit)
				input.Submit();
			return true;
		}
		var popup = target.GetComponent<UIPopupList>();
		if (popup != null)
		{
			popup.value = text;
			return true;
		}
		var slider = target.GetComponent<UISlider>();
		float number;
		if (slider != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
		{
			slider.value = number;
			return true;
		}
		return false;
	}
}

/// <summary>Runs onClick when its object is clicked, with UIButton.current set to it.</summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled, with its collider (if any) enabled. Setting it sets the collider's state, or
	/// the component's when there is no collider.</summary>
	public bool isEnabled
	{
		get
		{
			var c = collider;
			return enabled && (c == null || c.enabled);
		}
		set
		{
			var c = collider;
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
		}
	}

	void OnClick()
	{
		if (!isEnabled)
			return;
		EventDelegate.Execute(onClick, ref current, this);
	}
}

/// <summary>Sends functionName, with its own object as the argument, to target (its own object when
/// unset), and to all of target's children too when includeChildren is set, on the chosen trigger.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease))
			Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		var receiver = target != null ? target : gameObject;
		if (!includeChildren)
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else
			foreach (var t in receiver.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A text field. Its label shows the value, or defaultText while it is empty and not selected.
/// Submitting (Enter) runs onSubmit with UIInput.current set; when onSubmit is empty it sends
/// functionName ("OnSubmit") with the value to eventReceiver (its own object when unset), as NGUI 2 did.</summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;

	/// <summary>The label that shows the text; when a layout leaves it out, the first label below is used.</summary>
	public UILabel label;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	void Awake()
	{
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (mDefaultText == null)
			mDefaultText = label != null ? label.text : "";
		UpdateLabel();
	}

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			UpdateLabel();
		}
	}

	/// <summary>NGUI's older name for value.</summary>
	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	/// <summary>Shown while the input is empty and not selected (by default the label's first text).</summary>
	public string defaultText
	{
		get { return mDefaultText ?? ""; }
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	/// <summary>Whether the input has the focus (it is UICamera.selectedObject).</summary>
	public bool selected
	{
		get { return gameObject == UICamera.selectedObject; }
		set
		{
			if (value)
				UICamera.selectedObject = gameObject;
			else if (selected)
				UICamera.selectedObject = null;
		}
	}

	void OnSelect(bool isSelected)
	{
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label != null)
			label.text = mValue.Length == 0 && !selected ? defaultText : mValue;
	}

	/// <summary>What Enter does: the value is handed on; the input stays selected unless a handler changes it.</summary>
	public void Submit()
	{
		var previous = current;
		current = this;
		try
		{
			if (onSubmit.Count > 0)
				EventDelegate.Execute(onSubmit);
			else if (!string.IsNullOrEmpty(functionName))
				(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			current = previous;
		}
	}
}

/// <summary>A check box. A click flips it; in a group (group != 0) turning one on turns the others off,
/// and the one that is on stays on when clicked unless optionCanBeNone. Each change runs onChange with
/// UIToggle.current set, including the first setting from startsActive when it starts.</summary>
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive;
	bool mStarted;

	/// <summary>Before the toggle starts, setting it sets startsActive.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
				startsActive = value;
			else if (group == 0 || value || optionCanBeNone)
				Set(value);
		}
	}

	void Start()
	{
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state)
			return;
		if (state && group != 0)
			foreach (UIToggle other in Object.FindObjectsOfType(typeof(UIToggle)))
				if (other != this && other.group == group)
				{
					if (other.mStarted)
						other.Set(false);
					else
						other.startsActive = false;
				}
		mIsActive = state;
		EventDelegate.Execute(onChange, ref current, this);
	}
}

/// <summary>Beside a UIToggle: activates the `activate` objects and deactivates the `deactivate` ones
/// when the toggle turns on, and the reverse when it turns off.</summary>
public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	public List<GameObject> deactivate = new List<GameObject>();

	void Awake()
	{
		var toggle = GetComponent<UIToggle>();
		if (toggle != null)
			EventDelegate.Add(toggle.onChange, Toggle);
	}

	public void Toggle()
	{
		if (!enabled || UIToggle.current == null)
			return;
		bool on = UIToggle.current.value;
		foreach (var go in activate)
			NGUITools.SetActive(go, on);
		foreach (var go in deactivate)
			NGUITools.SetActive(go, !on);
	}
}

/// <summary>A slider with a value 0..1, in numberOfSteps even steps when that is above 1. A change of
/// value runs onChange with UISlider.current set.</summary>
public class UISlider : MonoBehaviour
{
	public static UISlider current;

	[SerializeField] float mValue = 1;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return Snap(mValue); }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp(value, 0, 1);
			if (Snap(mValue) == before)
				return;
			EventDelegate.Execute(onChange, ref current, this);
		}
	}

	float Snap(float v)
	{
		return numberOfSteps > 1 ? Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1) : v;
	}
}

/// <summary>A drop-down list of items (nothing drops down here: the host chooses through UICamera.Type).
/// The value is the chosen item; a change runs onChange with UIPopupList.current set. It starts on the
/// first item when none is chosen.</summary>
public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	[SerializeField] string mSelectedItem;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			EventDelegate.Execute(onChange, ref current, this);
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0)
			value = items[0];
	}
}

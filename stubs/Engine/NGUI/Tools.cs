// Stand-in for NGUI (not available here): EventDelegate (a target MonoBehaviour and a method name, or a
// callback), NGUITools and NGUIDebug, with the members the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A parameterless method to call: a target and a method name (private methods too), as set in
/// the inspector or a layout ({"target": "#Object", "methodName": "Name"}), or a callback from code.</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	/// <summary>Removed from its list once it has been executed.</summary>
	public bool oneShot;
	Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public EventDelegate(Callback callback)
	{
		mCallback = callback;
		mTarget = callback.Target as MonoBehaviour;
		mMethodName = callback.Method.Name;
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCallback = null; }
	}

	/// <summary>False without a live target and a method name (an empty name does nothing); a callback
	/// is valid unless it belongs to a destroyed component.</summary>
	public bool isValid
	{
		get
		{
			if (mCallback != null)
				return ReferenceEquals(mTarget, null) || mTarget != null;
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	/// <summary>Calls the method; false when there is nothing to call.</summary>
	public bool Execute()
	{
		if (!isValid)
			return false;
		if (mCallback == null)
		{
			MethodInfo method = null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = mTarget.GetType(); type != null && method == null; type = type.BaseType)
				foreach (var m in type.GetMethods(flags))
					if (m.Name == mMethodName && m.GetParameters().Length == 0 && m.ReturnType == typeof(void))
						method = m;
			if (method == null)
			{
				Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
				return false;
			}
			mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
		}
		mCallback();
		return true;
	}

	bool Matches(Callback callback)
	{
		return callback.Equals(mCallback) || !ReferenceEquals(mTarget, null) && ReferenceEquals(mTarget, callback.Target) && mMethodName == callback.Method.Name;
	}

	/// <summary>Executes every delegate of the list in order; one-shot ones are then removed. A handler
	/// may change the list while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		for (int i = 0; i < list.Count; )
		{
			var del = list[i];
			if (del == null)
			{
				list.RemoveAt(i);
				continue;
			}
			del.Execute();
			if (i < list.Count && list[i] == del && del.oneShot)
				list.RemoveAt(i);
			else if (i < list.Count && list[i] == del)
				i++;
		}
	}

	/// <summary>Executes the list with `current` (a widget's static UIButton.current, UIToggle.current...)
	/// set to the sender, as NGUI's widgets do, and restored afterwards.</summary>
	public static void Execute<T>(List<EventDelegate> list, ref T current, T sender)
	{
		var previous = current;
		current = sender;
		try
		{
			Execute(list);
		}
		finally
		{
			current = previous;
		}
	}

	/// <summary>Adds the callback unless the list already holds it; returns its delegate.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		foreach (var del in list)
			if (del != null && del.Matches(callback))
				return del;
		var added = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(added);
		return added;
	}

	public override string ToString()
	{
		return (mTarget != null ? mTarget.GetType().Name : mCallback != null ? mCallback.Method.DeclaringType.Name : "null") + "/" + mMethodName;
	}
}

public static class NGUITools
{
	static float mSoundVolume = -1;

	/// <summary>The volume of NGUI's sounds (0..1), saved in PlayerPrefs "Sound".</summary>
	public static float soundVolume
	{
		get
		{
			if (mSoundVolume < 0)
				mSoundVolume = PlayerPrefs.GetFloat("Sound", 1);
			return mSoundVolume;
		}
		set
		{
			if (mSoundVolume == value)
				return;
			mSoundVolume = value;
			PlayerPrefs.SetFloat("Sound", value);
		}
	}

	/// <summary>Plays the clip once on the listening camera's AudioSource (added if missing), at
	/// volume × soundVolume; nothing when the clip is null or the volume is about zero.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume = 1)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f)
			return null;
		var camera = Camera.main;
		if (camera == null)
			camera = (Camera)Object.FindObjectOfType(typeof(Camera));
		if (camera == null)
			return null;
		var source = camera.GetComponent<AudioSource>();
		if (source == null)
			source = camera.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(clip, volume);
		return source;
	}

	/// <summary>Removes NGUI's colour markup from the text: "[RRGGBB]" (six hex digits) and "[-]".</summary>
	public static string StripSymbols(string text)
	{
		if (text == null)
			return null;
		for (int i = 0; i < text.Length; )
		{
			int length = SymbolLength(text, i);
			if (length > 0)
				text = text.Remove(i, length);
			else
				i++;
		}
		return text;
	}

	static int SymbolLength(string text, int at)
	{
		if (text[at] != '[')
			return 0;
		if (string.CompareOrdinal(text, at, "[-]", 0, 3) == 0)
			return 3;
		if (at + 7 >= text.Length || text[at + 7] != ']')
			return 0;
		for (int k = 1; k <= 6; k++)
			if (Uri.IsHexDigit(text[at + k]) == false)
				return 0;
		return 8;
	}

	/// <summary>Walks up from the object itself to the first one holding a T.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (var t = go.transform; t != null; t = t.parent)
		{
			var found = t.GetComponent<T>();
			if (found != null)
				return found;
		}
		return null;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}
}

/// <summary>NGUI's on-screen debug text: here it goes to the log.</summary>
public static class NGUIDebug
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}

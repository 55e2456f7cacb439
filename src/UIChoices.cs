using System;
using UnityEngine;

/// <summary>
/// A left/right picker over a list of texts: its previous and next buttons call ChoosePrevious and
/// ChooseNext, which wrap around, show the new text on Label and send OnChoiceChanged(this) to
/// Receiver. Setting CurrentChoice or CurrentText by code only shows the text.
/// </summary>
public class UIChoices : MonoBehaviour
{
	public string[] Choices;
	public UILabel Label;
	public GameObject Receiver;

	private int currentChoice;

	/// <summary>+1 after ChooseNext, -1 after ChoosePrevious.</summary>
	public int LastDirection { get; private set; }

	public int CurrentChoice
	{
		get { return currentChoice; }
		set
		{
			currentChoice = value;
			if (Label != null)
				Label.text = CurrentText;
		}
	}

	public string CurrentText
	{
		get { return Choices[currentChoice]; }
		set { CurrentChoice = Array.IndexOf(Choices, value); }
	}

	private void Start()
	{
		if (Choices != null)
			CurrentChoice = currentChoice;
	}

	public void ChooseNext()
	{
		Choose(1);
	}

	public void ChoosePrevious()
	{
		Choose(-1);
	}

	private void Choose(int direction)
	{
		LastDirection = direction;
		CurrentChoice = (currentChoice + direction + Choices.Length) % Choices.Length;
		Receiver.SendMessage("OnChoiceChanged", this, SendMessageOptions.DontRequireReceiver);
	}
}

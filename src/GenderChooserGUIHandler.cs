/*
 * Builds a default male and female character and shows a 3D preview of the gender picked in the
 * chooser. Initialize must run first: it creates both descriptions, fills the chooser with the two
 * gender descriptions and shows the male preview. GetCurrentGenderInfo then returns the
 * description of the gender last previewed.
 */
using UnityEngine;

public class GenderChooserGUIHandler : MonoBehaviour {

	private   UIChoices genderOptions;
	private   GameObject genderOptionGO;
	
	public GameObject CharacterPlayer; //preview

	public GameObject maleShade;
	public GameObject femaleShade;


	public bool beltVisible;
	
	private PlayerInfo[] genders;
	
	private Gender currentGender;
	
	private void CreateGenders(){
		genders = new[]{new PlayerInfo(Gender.Male), new PlayerInfo(Gender.Female)};
		foreach (var gender in genders) {
			gender.SetToDefaultCharacter();
		}
	}
	
	/// <summary>
	/// Male is at index 0 and female at 1, the order CreateGenders builds them in; any other value
	/// throws.
	/// </summary>
	private PlayerInfo GetGenderInfo(Gender gender){
		switch (gender) {
		case Gender.Male:
			return genders[0];
		case Gender.Female:
			return genders[1];
		default:
			throw new UnityException("Invalid gender");
		}
	}
	
	public PlayerInfo GetCurrentGenderInfo(){
		return GetGenderInfo(currentGender);
	}

	public void Initialize()
	{
		//create gender options
		CreateGenders();
		
		genderOptionGO = GameObject.Find("genderOption");
		genderOptions = genderOptionGO.GetComponent<UIChoices>();
		PopulateUIChoicesWithGender();
		
		genderOptions.Receiver = gameObject;
		genderOptions.CurrentText = EnumDesc<Gender>.GetDescription(Gender.Male);
		CreateVisualCharacter(Gender.Male);
	}
	
	private void PopulateUIChoicesWithGender()
	{
		genderOptions.Choices =  new [] {
			EnumDesc<Gender>.GetDescription(Gender.Male),
			EnumDesc<Gender>.GetDescription(Gender.Female)
		};
	}
	
	/// <summary>
	/// The old preview object is destroyed before a new one is built from the stored description
	/// and moved to the 3D layer. Only the matching shade is left active.
	/// </summary>
	private void CreateVisualCharacter (Gender gender)
	{
		PlayerInfo genderInfo = GetGenderInfo(gender);
		if (genderInfo == null) return;
		Debug.Log("CreateVisualCharacter: " + gender);
		
		currentGender = gender;
		
		if (CharacterPlayer != null) {
			Destroy(CharacterPlayer);
			CharacterPlayer = null;
		}
		
		PlayerInfoFixer.Fixer.Fix(genderInfo, null);
		
		CharacterPlayer = CharacterInstantiator.InstantiateIdleCharacter(genderInfo, CharacterGenerator.BodyType.Base);

		NGUtils.SetLayerRecursively(CharacterPlayer, LayersHelper.Get3DLayerValue());


		maleShade.SetActive(gender == Gender.Male);	
		femaleShade.SetActive(gender == Gender.Female);	
		
	}


	private void OnChoiceChanged(UIChoices uiChooser)
	{
		// Any text other than the male name selects female.
		Gender gender = (uiChooser.CurrentText == DSTheme.MaleName) ? Gender.Male:Gender.Female;
		CreateVisualCharacter(gender);
	}
	
	private void SetLabelText(GameObject label, string text) {
		
		UILabel labelGOLabel = label.GetComponent<UILabel>();
		if (labelGOLabel == null) {
			labelGOLabel  = label.GetComponentInChildren<UILabel>();	
		}
		labelGOLabel.text = text;
	} 
	
	void OnDestroy()
	{

	}
}

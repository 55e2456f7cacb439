/*
 * Drives a test screen for character generation. First the GUI asks for a gender, then it builds a
 * PlayerInfo either from a fixed item-ID array or from defaults, and instantiates the visual body.
 * Once a body exists the screen switches to buttons that log the configuration, log the ID list,
 * or run the fixer and rebuild the body. The display of an added StoreEnumeratorTest component is
 * drawn below them.
 */
using UnityEngine;

public class CCEUnitTest : MonoBehaviour {
    /// <summary>
    /// These store item IDs go to the PlayerInfo constructor for numeric generation, and the chosen
    /// gender decides which array is used.
    /// </summary>
    int[] storeItemsIdsMale = new int[] { 1, 22, 14, 7, 11, 3, 5, 2, 63, 25 };
    int[] storeItemsIdsFemale = new int[] { 0, 47, 40, 34, 37, 30, 31, 28, 63, 51 };

    Gender chosenGender = Gender.UnDefined;
    PlayerInfo playerInfo;
    StoreEnumeratorTest storeEnumeratorTest;
    GameObject instancedBody;

    void OnGUI() {
        // Until a body is instantiated, only the gender and generation buttons are drawn and the
        // method returns early.
        if (instancedBody == null) {
            if (chosenGender == Gender.UnDefined) {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(EnumDesc<Gender>.GetDescription(Gender.Male))) {
                    chosenGender = Gender.Male;
                }

                if (GUILayout.Button(EnumDesc<Gender>.GetDescription(Gender.Female))) {
                    chosenGender = Gender.Female;
                }
                GUILayout.EndHorizontal();
            } else {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("From integer array IDs generation")) {
                    NumericCharacterGeneration();
                }

                if (GUILayout.Button("Normal generation")) {
                    NormalCharacterGeneration();
                }
                GUILayout.EndHorizontal();


            }
            return;
        }

        GUILayout.BeginVertical();
        if (GUILayout.Button("Dump Config")) {
            Debug.Log(playerInfo.ToCharacterConfigString());
        }

        if (GUILayout.Button("Dump PhotonCloud IDs")) {
            Debug.Log(playerInfo.ToPhotonCloudListOfIDS());
        }

        if (GUILayout.Button("Fix")) {
            // Refresh takes instancedBody by ref, so it may swap in a new body after Fix runs.
            PlayerInfoFixer.Fixer.Fix(playerInfo, instancedBody);
            CharacterInstantiator.Refresh(playerInfo, ref instancedBody);
        }
        storeEnumeratorTest.TestDisplay();
        GUILayout.EndVertical();
    }

    private enum GenerationType {
        Numeric,
        Normal
    }
    GenerationType generationType;

    private void NumericCharacterGeneration() {
        if (chosenGender == Gender.Male) {
            playerInfo = new PlayerInfo(storeItemsIdsMale);
        } else {
            playerInfo = new PlayerInfo(storeItemsIdsFemale);
        }
        CreateCharacter();
    }

    private void NormalCharacterGeneration() {
        playerInfo = new PlayerInfo(chosenGender);
        playerInfo.SetToDefaultCharacter(null);
        CreateCharacter();
    }

    private void CreateCharacter() {
        instancedBody = playerInfo.CreateVisualCharacter(CharacterGenerator.BodyType.Base);
        // The added component shares the same PlayerInfo, and OnGUI draws it through TestDisplay
        // once the body exists.
        storeEnumeratorTest = gameObject.AddComponent<StoreEnumeratorTest>();
        storeEnumeratorTest.PlayerInfo = playerInfo;
    }
}

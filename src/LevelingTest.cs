/*
 * Manual test form for the leveling rules. Each OnGUI pass draws labeled text fields for player
 * and enemy values and parses all of them as ints. Each result button calls
 * LevelingUpManager.CalculateExpMoney with two flags: Win passes false,false, Lose true,false,
 * Escape true,true and Enemy escape false,true. ApplyData then adds the gained experience and
 * money back into the player fields and recomputes the player level. The gain labels show
 * LevelingUpManager's GainedExp and GainedMoney.
 */
using UnityEngine;

public class LevelingTest : MonoBehaviour
{
    string _pExpInput;
    string _pMoneyInput;
    string _pHealthInput;//player health in procent

    string _pLevelInput;
    string _eLevelInput;

    string _pWFInput;
    string _eWFInput;

    string _pPFInput;
    string _ePFInput;
    void Start()
    {
        ResetData();
    }

    void ResetData()
    {
        _pExpInput = "0";
        _pMoneyInput = "0";
        _pHealthInput = "100";

        _pLevelInput = "1";
        _eLevelInput = "1";

        _pWFInput = "1";
        _eWFInput = "1";

        // As the field labels say, -1 stands for no power-up item.
        _pPFInput = "-1";
        _ePFInput = "-1";
    }

    void OnGUI()
    {
        GUILayout.BeginVertical(GUILayout.Width(300));

         _pExpInput = LabeledTextField("Player exp" , _pExpInput);
         _pMoneyInput = LabeledTextField("Player money", _pMoneyInput);
         _pHealthInput = LabeledTextField("Player health", _pHealthInput);

        GUILayout.Space(5);

        _pLevelInput = LabeledTextField("Player level", _pLevelInput);
        _eLevelInput = LabeledTextField("Enemy level", _eLevelInput);

        GUILayout.Space(5);

        _pWFInput = LabeledTextField("Player WF", _pWFInput);
        _eWFInput = LabeledTextField("Enemy WF", _eWFInput);

        GUILayout.Space(5);

        _pPFInput = LabeledTextField("Player PowerUp F (-1 if no item)", _pPFInput);
        _ePFInput = LabeledTextField("Enemy PowerUp F (-1 if no item)", _ePFInput);

        GUILayout.Space(5);
        
        // Every field is parsed on every pass. Empty or non-numeric text makes int.Parse throw,
        // which stops the rest of this pass, so the buttons and labels below are not drawn until
        // the text is a valid integer again.
        int pExp = int.Parse(_pExpInput);
        int pMoney = int.Parse(_pMoneyInput);
        int pHealth = int.Parse(_pHealthInput);
        int pLevel = int.Parse(_pLevelInput);
        int eLevel = int.Parse(_eLevelInput);
        int pWF = int.Parse(_pWFInput);
        int eWF = int.Parse(_eWFInput);
        int pPF = int.Parse(_pPFInput);
        int ePF = int.Parse(_ePFInput);

        // Reset only restores the field texts. Any button clicked in the same pass still uses the
        // values parsed above.
        if(GUILayout.Button("Reset"))
        {
            ResetData();
        }
        if (GUILayout.Button("Win game"))
        {
            LevelingUpManager.CalculateExpMoney(false, false, pLevel, eLevel, pMoney, pHealth, pWF, eWF, pPF, ePF);   
            // ApplyData receives the money and experience as parsed before the click, and the
            // gains are added on top of them.
            ApplyData(pMoney , pExp);
        }
        if (GUILayout.Button("Lose game"))
        {
            LevelingUpManager.CalculateExpMoney(true, false, pLevel, eLevel, pMoney, pHealth, pWF, eWF, pPF, ePF); 
            ApplyData(pMoney, pExp);
        }
        if (GUILayout.Button("Escape from game"))
        {
            LevelingUpManager.CalculateExpMoney(true, true, pLevel, eLevel, pMoney, pHealth, pWF, eWF, pPF, ePF); 
            ApplyData(pMoney, pExp);
        }
        if (GUILayout.Button("Enemy escape from game"))
        {
            LevelingUpManager.CalculateExpMoney(false, true, pLevel, eLevel, pMoney, pHealth, pWF, eWF, pPF, ePF); 
            ApplyData(pMoney, pExp);
        }

        GUILayout.Space(5);
        // These labels show whatever the manager last calculated, even before any button has been
        // pressed.
        GUILayout.Label("Gain EXP: " + LevelingUpManager.GainedExp);
        GUILayout.Label("Gain MONEY: " + LevelingUpManager.GainedMoney);

        GUILayout.EndVertical();
    }

    void ApplyData(int pMoney , int pExp)
    {
        // The level is recomputed from the new total. For example, 10 experience plus 5 gained
        // gives CalculateLevel(15), and the result overwrites whatever was typed into Player
        // level.
        _pLevelInput = LevelingUpManager.CalculateLevel(pExp + LevelingUpManager.GainedExp).ToString();
        _pMoneyInput = (pMoney + LevelingUpManager.GainedMoney).ToString();
        _pExpInput = (pExp + LevelingUpManager.GainedExp).ToString();

    }

    /// <summary>
    /// Draws a label and a text field on one row and returns the edited text. The caller has to
    /// assign it back for the edit to stick.
    /// </summary>
    string LabeledTextField(string label, string data)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label);
        data = GUILayout.TextField(data);
        GUILayout.EndHorizontal();
        return data;
    }
}

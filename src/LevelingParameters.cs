using UnityEngine;

/// <summary>
/// Multipliers for LevelingUpManager.CalculateExpMoney, which finds this component in the scene. A
/// to D scale experience; E and F scale money lost.
/// </summary>
public class LevelingParameters : MonoBehaviour
{
    public float A_Variant1 = 1.5f; // Exp
    public float A_Variant2 = 1f; // Exp

    public float B_Variant1 = 1f; // Exp
    public float B_Variant2 = 1.2f;// Exp
    public float B_Variant3 = 1.5f; //Exp

    public float C_Variant1 = 1f; // Exp
    public float C_Variant2 = 1.2f; // Exp
    public float C_Variant3 = 1.5f; // Exp

    public float D_Variant1 = 1f; // Exp
    public float D_Variant2 = 1.2f; // Exp
    public float D_Variant3 = 1.5f; // Exp

    public float E_Variant1 = 2f; // Money (lose)
    public float E_Variant2 = 1.5f; // Money (lose)

    public float F_Variant1 = 2f; // Money (lose)
    public float F_Variant2 = 1f; // Money (lose)
}

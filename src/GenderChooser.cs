/*
 * Shows Male and Female buttons until one is pressed, then spawns the matching character prefab
 * once.
 */
using UnityEngine;

public class GenderChooser : MonoBehaviour {
    private bool update = true;
    private void OnGUI()
    {
        if (!update)
            return;
        if(GUI.Button(new Rect(10, 0 , 120, 30), "Male"))
        {
            Instantiate(Resources.Load("Prefabs/Male/Male_Oneconfig", typeof(Transform)));
            // Clearing the flag hides the buttons, so only one character is created.
            update = false;
        }else if (GUI.Button(new Rect(10, 35, 120, 30), "Female"))
        {
            Instantiate(Resources.Load("Prefabs/Female/Female_Configone", typeof(Transform)));
            update = false;
        }
    }
}

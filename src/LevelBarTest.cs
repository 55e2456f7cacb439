/*
 * Animates a level progress bar by adding experience on every frame until level 50. Experience
 * grows at 10 × boost per second, and each OnGUI button click doubles boost. UpdatePlayerLevel
 * moves the current and next thresholds once experience passes the next one. Update then sets the
 * bar's width from where the experience falls between the two thresholds, mapped onto 640 pixels,
 * and writes the values to four labels.
 */
using UnityEngine;

public class LevelBarTest : MonoBehaviour
{
    public UILabel exp , lvl , current, next;
    UITexture bar;
    float playerExp;
    byte playerLevel = 1;
    float currentLevelRequiredExp = 0; // We Start at level 1 and exp 0 for level 1 is 0 , so the loop is playerExp from 0 to 4
    float nextLevelRequiredExp = 4;
    float boost = .25f;

    void Awake()
    {
        bar = transform.GetComponent<UITexture>();
    }

    void Update()
    {
        // At level 50 nothing updates any more, so the labels and the bar keep their last values.
        if (playerLevel == 50)
            return;

        // With the starting boost of 0.25, experience grows by 2.5 per second.
        playerExp += Time.deltaTime * 10 * boost;

        UpdatePlayerLevel(playerExp);

        // The bar's width comes from Utils.Remap of the current experience against the current and
        // next thresholds, scaled to 640 and truncated to an int.
        bar.width = (int)GetLevelBarWidth(640);
        exp.text = ((int)playerExp).ToString();
        lvl.text = playerLevel.ToString();
        current.text = currentLevelRequiredExp.ToString();
        next.text = nextLevelRequiredExp.ToString();
    }

	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,100,50), boost.ToString() + " X"))
		{
			boost *= 2;
		}
	}

    /// <summary>
    /// The threshold for level 2 is fixed at 4. From level 3 on it is (level − 1)³: level 3 needs
    /// 8, level 4 needs 27 and level 50 needs 117649.
    /// </summary>
    int GetLevelRequiredExp(int level)
    {
        int levelExp;
        if (level == 1)
        {
            levelExp = 0;
        }
        else if (level == 2)
        {
            levelExp = 4;
        }
        else
        {
            levelExp = (int)Mathf.Pow(level - 1, 3);
        }
        return levelExp;
    }
    
    float GetLevelBarWidth(float fullWidth)
    {
        return Utils.Remap(playerExp, currentLevelRequiredExp, nextLevelRequiredExp, 0, fullWidth);
    }
    
    /// <summary>
    /// Only one level is gained per call. If a large boost pushes experience past several
    /// thresholds, the level catches up one step per frame.
    /// </summary>
    void UpdatePlayerLevel(float exp)
    {
        if (exp >= nextLevelRequiredExp)
        {
            // The level is raised before its threshold is looked up. For example, at level 1 with
            // experience reaching 4, the level becomes 2, the current threshold 4 and the next 8.
            currentLevelRequiredExp = GetLevelRequiredExp(playerLevel += 1);
            nextLevelRequiredExp = GetLevelRequiredExp(playerLevel + 1);
        }
    }
}

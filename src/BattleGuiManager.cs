using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle HUD: the start screen with its countdown, both health bars, the ammo count, the
/// power-up button (sprite "powerup_on" while there is one to use, "powerup_off" otherwise), the
/// Flee and back buttons and the help caption. The scene's buttons call BattleManager.Flee and
/// OnBackPressed; when the countdown ends, onBattleCounterDone runs (the battle scene points it at
/// BattleManager.OnStartBattleCounterDone).
/// </summary>
public class BattleGuiManager : UnitySingleton<BattleGuiManager>
{
    public GameObject StartBattleScreen;
    public UILabel CounterLabel;
    public int CounterSeconds = 3;
    public List<EventDelegate> onBattleCounterDone = new List<EventDelegate>();

    public GameObject FleeButton;
    public GameObject BackButton;
    public UISlider PlayerHealthBar;
    public UISlider EnemyHealthBar;
    public UILabel AmmoLabel;
    public UISprite PowerupIcon;
    public UILabel PowerupLabel;
    public UILabel HelpCaption;

    /// <summary>The back button was pressed.</summary>
    public event Action OnBackEvent;

    public void SetStartBattleScreenVisible(bool visible)
    {
        StartBattleScreen.SetActive(visible);
    }

    public void SetFleeButtonVisible(bool visible)
    {
        FleeButton.SetActive(visible);
    }

    public void SetBackButtonVisible(bool visible)
    {
        BackButton.SetActive(visible);
    }

    public void SetEnemyHealthBarVisible(bool visible)
    {
        EnemyHealthBar.gameObject.SetActive(visible);
    }

    public void SetHelpCaption(string text)
    {
        HelpCaption.text = text;
    }

    /// <summary>Counts CounterSeconds down on the start screen, then hides it (false stops the count).</summary>
    public void StartBattleCounter(bool start)
    {
        StopAllCoroutines();
        if (start)
            StartCoroutine(CountDown());
    }

    private IEnumerator CountDown()
    {
        for (int left = CounterSeconds; left > 0; left--)
        {
            CounterLabel.text = left.ToString();
            yield return new WaitForSeconds(1);
        }
        SetStartBattleScreenVisible(false);
        EventDelegate.Execute(onBattleCounterDone);
    }

    public void UpdateHealthBar(bool isEnemy, float fraction)
    {
        (isEnemy ? EnemyHealthBar : PlayerHealthBar).value = fraction;
    }

    public void UpdateAmmosNumber(int bullets)
    {
        AmmoLabel.text = bullets.ToString();
    }

    /// <summary>Shows the power-up to use; null shows that there is none.</summary>
    public void UpdatePowerupIcon(StoreItem item)
    {
        PowerupIcon.spriteName = item != null ? "powerup_on" : "powerup_off";
        PowerupLabel.text = item != null ? item.displayNameGUI : string.Empty;
    }

    private void OnBackPressed()
    {
        if (OnBackEvent != null)
            OnBackEvent();
    }
}

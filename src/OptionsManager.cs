/*
 * Binds the options screen's two sliders and two toggles to Settings: Start loads the stored
 * values, and each later change writes the matching field, saves to PlayerPrefs and makes
 * BackgroundMusic reload. Close saves once more and returns to the saloon scene.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
    public UISlider BgmSlider;
    public UISlider SfxSlider;
    public UIToggle InvertYSlider;
    public UIToggle AutoShareSlider;


    /// <summary>
    /// Change callbacks are ignored until Start has loaded all four values, so events raised while
    /// the widgets are filled cannot write partial state back.
    /// </summary>
    private bool _isInited;

    void Start ()
	{
        BgmSlider.value = Settings.BGM;
        SfxSlider.value = Settings.SFX;
	    InvertYSlider.value = Settings.InvertY;
	    AutoShareSlider.value = Settings.AutoShare;

        _isInited = true;
	}

	public void Close()
	{
        Settings.SaveSettingsToPlayerPrefs();
	    UnitySingleton<SceneTraversal>.Instance.MoveToSaloonScene();
	}

    public void OnSliderChanged()
    {
        if (!_isInited)
            return;

        // The sender decides which setting changes; a slider other than the two fields changes
        // nothing and triggers no save.
        var slider = UISlider.current;
        var dirty = false;
        if (slider == SfxSlider)
        {
            Settings.SFX = slider.value;
            dirty = true;
        }

        if (slider == BgmSlider)
        {
            Settings.BGM = slider.value;
            dirty = true;
        }

        if (dirty)
        {
            Settings.SaveSettingsToPlayerPrefs();
            UnitySingleton<BackgroundMusic>.Instance.UpdateFromPrefs();
        }
    }

    public void OnToggleChanged()
    {
        if (!_isInited)
            return;

        // Same pattern as OnSliderChanged, keyed on the sending toggle.
        var toggle = UIToggle.current;
        var dirty = false;
        if (toggle == InvertYSlider)
        {
            Settings.InvertY = toggle.value;
            dirty = true;
        }

        if (toggle == AutoShareSlider)
        {
            Settings.AutoShare = toggle.value;
            dirty = true;
        }

        if (dirty)
        {
            Settings.SaveSettingsToPlayerPrefs();
            UnitySingleton<BackgroundMusic>.Instance.UpdateFromPrefs();
        }
    }
}

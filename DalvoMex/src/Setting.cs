/*
 * Keeps its own sensitivity slider and quality label, loading from and saving to the same
 * PlayerPrefs keys, "sensitivity" and "quality", as Settings. Either object therefore picks up the
 * other's stored values on its next start. Start calls OnStart to restore both values, and the
 * quality methods and UpdateSensitivity write changes back at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DalvoMex.Utilities.Unity.Singleton;

/// <summary>
/// Singleton holding its own slider and quality label, separate from the static Settings instance.
/// </summary>
public class Setting : Singleton<Setting>
{

    public Slider senseSlider;

    public float Sensitivity = 2.5f;
    public Text qualityText;
    public float OriginalSensitivity;

    public bool IsInGame;
    public KeyboardStyle style;
    void Start()
    {

        OnStart();
    }

    public void OnStart()
    {
        // GetFloat returns 0 for a missing key, so the zero test means "never saved" and falls
        // back to 2.5.
        if (PlayerPrefs.GetFloat("sensitivity") != 0)
        {
            Sensitivity = Mathf.Clamp(PlayerPrefs.GetFloat("sensitivity"), 0.1f, 10);
            OriginalSensitivity = Sensitivity;
            senseSlider.value = Sensitivity;
        }
        else
        {
            Sensitivity = 2.5f;
            OriginalSensitivity = 2.5f;
            senseSlider.value = Sensitivity;
        }

        // The same zero test applies to quality: a saved level of 0 is treated as unsaved and
        // replaced by level 3.
        if (PlayerPrefs.GetInt("quality") != 0)
        {
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("quality"));
            ApplyFeedback();
        }
        else
        {
            QualitySettings.SetQualityLevel(3);
            ApplyFeedback();
        }
    }

    public void ApplyFeedback()
    {
        // The label shows the current level's name, looked up by index in QualitySettings.names.
        qualityText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
    }

    public void SetNextQualityLevel()
    {
        QualitySettings.IncreaseLevel();
        qualityText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
        PlayerPrefs.SetInt("quality", QualitySettings.GetQualityLevel());
    }

    public void SetPreviousQualityLevel()
    {
        QualitySettings.DecreaseLevel();
        qualityText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
        PlayerPrefs.SetInt("quality", QualitySettings.GetQualityLevel());
    }

    public void UpdateSensitivity(float sens)
    {
        // For example, 15 becomes 10 and 0.05 becomes 0.1 before it is stored.
        Sensitivity = Mathf.Clamp(sens, 0.1f, 10);
        OriginalSensitivity = Sensitivity;
        PlayerPrefs.SetFloat("sensitivity", Sensitivity);
    }

    public void UpdateKeyboardStyle(KeyboardStyle s)
    {
        style = s;
    }
}

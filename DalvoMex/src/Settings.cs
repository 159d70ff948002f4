/*
 * Holds the player's mouse sensitivity, keyboard style and graphics quality. Start loads them from
 * PlayerPrefs and pushes them into whichever interface is present. Awake publishes the instance
 * statically so that UI controls such as SettingsModifier can reach it, and IsInGame chooses
 * between the lobby and in-game interfaces for each display update. Quality changes are saved at
 * once and also copied to the Setting singleton's label when one exists.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
public class Settings : MonoBehaviour
{

    public static Settings instance;

    public float Sensitivity = 2.5f;
    public float OriginalSensitivity;

    public bool IsInGame;
    public KeyboardStyle style;
    /// <summary>
    /// Awake runs before any Start, so Settings.instance is assigned before other components' Start
    /// code reads it. Each new Settings replaces the previous reference.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
    void Start()
    {

        OnStart();
    }

    public void OnStart()
    {
        // GetFloat yields 0 for a missing key, so 0 means unset. A saved value is clamped into
        // 0.1–10 before use.
        if (PlayerPrefs.GetFloat("sensitivity") != 0)
        {
            Sensitivity = Mathf.Clamp(PlayerPrefs.GetFloat("sensitivity"), 0.1f, 10);
            OriginalSensitivity = Sensitivity;

            // The login scene has no sensitivity slider (no interface instance), so only the values
            // are loaded there.
            if (IsInGame)
            {
                if (IngameInterface.instance != null)
                    IngameInterface.instance.Sensitivity.value = Sensitivity;
            }
            else
            {
                if (LobbyInterface.instance != null)
                    LobbyInterface.instance.Sensitivity.value = Sensitivity;
            }
        }
        else
        {
            // With nothing saved, the default is 3, not the field's 2.5 initializer.
            Sensitivity = 3f;
            OriginalSensitivity = 3f;

            if (!IsInGame)
            {
                if (LobbyInterface.instance != null)
                    LobbyInterface.instance.Sensitivity.value = Sensitivity;
            }
            else
            {
                if (IngameInterface.instance != null)
                    IngameInterface.instance.Sensitivity.value = Sensitivity;
            }
        }

        // Because HasKey is used here, a saved level of 0 is restored as 0; only a missing key
        // falls back to level 3.
        if (PlayerPrefs.HasKey("quality"))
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
        // In the LOGIN scene nothing is written and the method returns immediately.
        if (SceneManager.GetActiveScene().name == "LOGIN")
            return;

        if (!IsInGame)
        {
            if (LobbyInterface.instance != null)
                LobbyInterface.instance.QualityLevel.text = QualitySettings.names[
                    QualitySettings.GetQualityLevel()
                ];
        }
        else
        {
            // In game, the label is set only when no single-player manager exists and a
            // multiplayer room menu does.
            if (!SinglePlayerGameManager.Instance && RoomMultiplayerMenu.instance)
                IngameInterface.instance.QualityLevel.text = QualitySettings.names[
                    QualitySettings.GetQualityLevel()
                ];
        }
    }

    public void SetNextQualityLevel()
    {
        QualitySettings.IncreaseLevel();

        if (!IsInGame)
        {
            if (LobbyInterface.instance)
                LobbyInterface.instance.QualityLevel.text = QualitySettings.names[
                    QualitySettings.GetQualityLevel()
                ];
        }
        else
        {
            if (IngameInterface.instance)
                IngameInterface.instance.QualityLevel.text = QualitySettings.names[
                    QualitySettings.GetQualityLevel()
                ];
        }
        // The new level is saved after the label is set, then mirrored to Setting so that both
        // labels show the same name.
        PlayerPrefs.SetInt("quality", QualitySettings.GetQualityLevel());
        if (Setting.Instance)
            Setting.Instance.qualityText.text = QualitySettings.names[
                QualitySettings.GetQualityLevel()
            ];
    }

    public void SetPreviousQualityLevel()
    {
        QualitySettings.DecreaseLevel();

        if (!IsInGame)
        {
            if (LobbyInterface.instance)
                LobbyInterface.instance.QualityLevel.text = QualitySettings.names[
                    QualitySettings.GetQualityLevel()
                ];
        }
        else
        {
            if (IngameInterface.instance)
                IngameInterface.instance.QualityLevel.text = QualitySettings.names[
                    QualitySettings.GetQualityLevel()
                ];
        }
        PlayerPrefs.SetInt("quality", QualitySettings.GetQualityLevel());
        if (Setting.Instance)
            Setting.Instance.qualityText.text = QualitySettings.names[
                QualitySettings.GetQualityLevel()
            ];
    }

    public void UpdateSensitivity(float sens)
    {
        // Clamping keeps the value in 0.1–10; for example, 12 is stored as 10. OriginalSensitivity
        // follows so that it matches the saved value.
        Sensitivity = Mathf.Clamp(sens, 0.1f, 10);
        OriginalSensitivity = Sensitivity;
        PlayerPrefs.SetFloat("sensitivity", Sensitivity);
    }

    public void UpdateKeyboardStyle(KeyboardStyle s)
    {
        style = s;
    }
}

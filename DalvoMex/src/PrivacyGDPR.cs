/*
 * Shows a privacy consent screen once, then skips straight to the configured scene on every later
 * launch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//PrivacyGDPR.cs
public class PrivacyGDPR : MonoBehaviour
{

    [Header("Game Name")]
    public Text GameName;

    [Header("URL Privacy")]
    public string URL;

    [Header("Scene")]
    public string Scene;

    void Start()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so a first launch shows the window until
        // Agree stores 1.
        if (PlayerPrefs.GetInt("Agree") == 1)
        {
            SceneManager.LoadScene(Scene);
        }
        else
        {
            GameName.text = Application.productName;
        }
    }

    public void CheckPrivacy()
    {
        Application.OpenURL(URL);
    }

    public void Agree()
    {
        PlayerPrefs.SetInt("Agree", 1);
        SceneManager.LoadScene(Scene);
    }
}

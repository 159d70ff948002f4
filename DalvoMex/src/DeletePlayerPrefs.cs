using UnityEngine;


public class DeletePlayerPrefs : MonoBehaviour
{
    /// <summary>
    /// Erases every PlayerPrefs key whenever this object starts.
    /// </summary>
    void Start()
    {
        PlayerPrefs.DeleteAll();
    }

    // Update is called once per frame
    void Update()
    {
    }
}

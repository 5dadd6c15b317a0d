/*
 * Writes a fixed score of 20 to the Score preference and reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Continue : MonoBehaviour
{
    public void SaveGame()
    {
        PlayerPrefs.SetInt("Score", 20);
    }
    public void GetGame()
    {
        PlayerPrefs.GetInt("Score");
    }
}

/*
 * Keeps a music on/off setting under the PlayerPrefs key "music" (1 on, 0 off) in step with a
 * Toggle and an AudioSource. Awake stores "on" on the first run, or applies the stored value.
 * ToggleMusic copies the toggle's state into both.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSettings : MonoBehaviour
{
    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    private AudioSource myAudio;

    public void Awake()
    {
        // With no stored key, music defaults to on.
        if (!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetInt("music", 1);
            toggle.isOn = true;
            myAudio.enabled = true;
            PlayerPrefs.Save();
            return;
        }
        if (PlayerPrefs.GetInt("music") == 0)
        {
            myAudio.enabled = false;
            toggle.isOn = false;
            return;
        }
        myAudio.enabled = true;
        toggle.isOn = true;
    }

    public void ToggleMusic()
    {
        if (toggle.isOn)
        {
            PlayerPrefs.SetInt("music", 1);
            myAudio.enabled = true;
        }
        else
        {
            PlayerPrefs.SetInt("music", 0);
            myAudio.enabled = false;
        }
        PlayerPrefs.Save();
    }
    private void Start()
    {
    }

    private void Update()
    {
    }
}

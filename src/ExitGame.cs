/*
 * Hooks the assigned button's click to quit the application; the listener is added once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGame : MonoBehaviour
{
    public Button bt;
    // Use this for initialization
    void Start()
    {
        bt.GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Application.Quit();
    }
}

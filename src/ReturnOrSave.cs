/*
 * Adds no behaviour: Start and Update are both empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReturnOrSave : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

}

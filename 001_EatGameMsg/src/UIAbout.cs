/*
 * Closes the panel: a click on its own object destroys that object.
 */
using UnityEngine;

public class UIAbout : MonoBehaviour
{
    private void Start()
    {
        UIEventListener.Get(base.gameObject).onClick = (go, data) => {
            Destroy(base.gameObject);
        };
    }

    private void Update()
    {
    }
}

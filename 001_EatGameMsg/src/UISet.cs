/*
 * Wires a settings panel's three buttons: about opens a separate panel beside this one, exit quits
 * the application, and close destroys this panel.
 */
using UnityEngine;
using EatGameMsg;
using ProtoBuf;
using UnityEngine.UI;

public class UISet : MonoBehaviour {

    static UIEventListener.VoidHandle er;

	void Start ()
    {
        UIEventListener.Get(transform.Find("about").gameObject).onClick = (ls, hs) =>
        {
            var goUI = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_About");
            // Parented to this panel's parent rather than to this panel, so closing settings
            // leaves the about panel open.
            goUI.transform.SetParent(this.transform.parent, false);
            goUI.AddComponent<UIAbout>();
        };

        UIEventListener.Get(transform.Find("exit").gameObject).onClick = (ls, hs) =>
        {
            Application.Quit();
        };

        UIEventListener.Get(transform.Find("close").gameObject).onClick = (ls, hs) =>
        {
            Destroy(gameObject);
        };
    }

    void Update ()
    {
	
	}
}

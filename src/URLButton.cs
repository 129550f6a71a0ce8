/*
 * Button subclass that, from Start, opens UrlToOpen on each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class URLButton : Button
{
    public string UrlToOpen;
	
    public void Start ()
    {
        onClick.AddListener (() => {
            Application.OpenURL (UrlToOpen);
        });
    }
}

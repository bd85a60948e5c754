using UnityEngine;

/**
 * Uma classe que abre um link a partir de um botao
 */
public class WebsiteLink : MonoBehaviour {

    /**
     * O link a ser aberto
     */
    public string url;

    /**
     * Para abrir uma URL de rede social (instagram/twitter/facebook)
     */
    public bool isSocialNetwork;

    /// <summary>
    /// These strings are not read in this file.
    /// </summary>
    public string goingToTitle = "Homepage";
    public string goingFor = "Visit";

    public void GotoLink() {
        // Only url is used here. isSocialNetwork is not read in this file.
        Application.OpenURL (url);
    }	
}

using UnityEngine;

/// <summary>
/// Opens and closes the popups under "PopUps/". A popup with a Menu opens and closes through its
/// animator (the closing clip ends with Menu.ResetObject); one without is simply shown or hidden.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public GameObject currentPopUpMenu;

    public void ShowPopUpMenu(string popUpName)
    {
        GameObject popUp = transform.Find("PopUps/" + popUpName).gameObject;
        popUp.SetActive(true);
        if (popUp.GetComponent<Menu>() != null)
        {
            popUp.GetComponent<Menu>().IsOpen = true;
        }
        currentPopUpMenu = popUp;
        SoundManager.Instance.Play_OpenPopup();
    }

    public void ClosePopUpMenu(string popUpName)
    {
        GameObject popUp = transform.Find("PopUps/" + popUpName).gameObject;
        if (popUp.GetComponent<Menu>() != null)
        {
            popUp.GetComponent<Menu>().IsOpen = false;
        }
        else
        {
            popUp.SetActive(false);
        }
        if (currentPopUpMenu == popUp)
        {
            currentPopUpMenu = null;
        }
        SoundManager.Instance.Play_ClosePopup();
    }
}

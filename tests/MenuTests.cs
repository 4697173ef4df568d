/*
 * Checks MenuManager's popups in MainScene. A failed purchase opens PopUpNoInApp with its Menu,
 * Animator state and sound, and closing plays the close clip and deactivates the popup once
 * Scenes.PopUpClip seconds have passed. A popup without a Menu is simply activated and
 * deactivated, and Menu.DisableObject hides an object found by name.
 */
using Example;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    static MenuManager Menus => GameObject.Find("Canvas").GetComponent<MenuManager>();

    [Fact]
    public void AFailedPurchaseOpensThePopupAndClosingHidesItAfterItsClip()
    {
        StartGame();
        Application.LoadLevel("MainScene");
        // A new start leaves canBuyInApp false, so this purchase fails.
        Object.FindObjectOfType<ZenvirixAndroidInApps>().BuyInApp("remove_ads");
        GameObject popUp = GameObject.Find("Canvas/PopUps/PopUpNoInApp");
        Assert.True(popUp.GetComponent<Menu>().IsOpen);
        Assert.Equal("Open", popUp.GetComponent<Animator>().GetState());
        Assert.Same(popUp, Menus.currentPopUpMenu);
        Assert.True(SoundManager.Instance.openPopup.isPlaying);

        Menus.ClosePopUpMenu("PopUpNoInApp");
        Assert.False(popUp.GetComponent<Menu>().IsOpen);
        Assert.Equal("Close", popUp.GetComponent<Animator>().GetState());
        Assert.Null(Menus.currentPopUpMenu);
        Assert.True(SoundManager.Instance.closePopup.isPlaying);
        // The popup stays active until its clip has played, then goes inactive within the next 0.1
        // seconds.
        Host.RunSeconds(Scenes.PopUpClip - 0.05f);
        Assert.True(popUp.activeSelf);
        Host.RunSeconds(0.1f);
        Assert.False(popUp.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void APopupWithoutMenuIsSimplyShownAndHiddenAndDisableObjectHidesByName()
    {
        StartGame();
        Application.LoadLevel("MainScene");
        // A popup with no Menu component, shown just by activation.
        GameObject plain = Scenes.Child(GameObject.Find("Canvas"), "PopUps/Plain");
        plain.SetActive(false);
        Menus.ShowPopUpMenu("Plain");
        Assert.True(plain.activeSelf);
        Menus.ShowPopUpMenu("PopUpVideoNotAvailable");
        // Closing by name touches only that popup; the popup opened after it stays current.
        Menus.ClosePopUpMenu("Plain");
        Assert.False(plain.activeSelf);
        Assert.Equal("PopUpVideoNotAvailable", Menus.currentPopUpMenu.name);

        Menu menu = Menus.currentPopUpMenu.GetComponent<Menu>();
        menu.DisableObject("Canvas/Chapters");
        // An unknown name logs no exception, while the found path is deactivated.
        menu.DisableObject("NoSuchObject");
        Assert.False(GameObject.Find("Canvas").transform.Find("Chapters").gameObject.activeSelf);
        Assert.Empty(errors);
    }
}

using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One answer of a Choices item. Its click picks the answer; the buttons stay locked until
/// StoryManager builds the next answers.
/// </summary>
public class ChoiceButton : MonoBehaviour
{
    public int responseID;

    public GameObject priceHolder;
    public TextMeshProUGUI priceText;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ResponseClicked);
    }

    /// <summary>
    /// An empty price hides the price.
    /// </summary>
    public void SetPrice(string price)
    {
        priceText.text = price;
        priceHolder.SetActive(!price.Equals(string.Empty));
    }

    public void ResponseClicked()
    {
        if (StoryManager.cannotClickAgainOnResponse)
        {
            return;
        }
        StoryManager.cannotClickAgainOnResponse = true;
        GetComponent<Button>().interactable = false;
        // Keeps an open SMS or call open while the answer's actions run.
        StoryManager.responseSelected = true;
        StoryManager.Instance.selectedChoiceResponseID = responseID;
        StoryManager.Instance.HandleResponse(responseID);
    }
}

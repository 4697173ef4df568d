using UnityEngine;

public class Menu : UnityEngine.MonoBehaviour
{
    private Animator _animtor;
    

    /// <summary>
    /// Requires an Animator with a bool parameter named IsOpen.
    /// </summary>
    public bool IsOpen
    {
        get { return _animtor.GetBool("IsOpen"); }
        
        set { _animtor.SetBool("IsOpen", value); }
    }

	
    public void Awake()
    {
		_animtor = GetComponent<Animator>();
		
		RectTransform _rectTransform = GetComponent<RectTransform>();
		
		// Zero offsets make the panel fill its anchors.
		_rectTransform.offsetMin = new Vector2(0, 0);
		
		_rectTransform.offsetMax = new Vector2(0, 0);
		
    }

    public void ResetObject()
    {
        this.gameObject.SetActive(false);
    }

    public void DisableObject(string gameObjectName)
    {
        // GameObject.Find only returns active objects.
        GameObject _temp = GameObject.Find(gameObjectName);
        if (_temp != null && _temp.activeSelf)
        {
            _temp.SetActive(false);
        }

    }
}

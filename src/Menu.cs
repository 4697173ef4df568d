/*
 * Menu panel whose open state lives in the Animator's "IsOpen" bool. On Awake it stretches the
 * RectTransform flush to its anchors.
 */
using UnityEngine;

public class Menu : UnityEngine.MonoBehaviour
{
    private Animator _animator;
    

    public bool IsOpen
    {
        get { return _animator.GetBool("IsOpen"); }
        
        set { _animator.SetBool("IsOpen", value); }
    }

	
    public void Awake()
    {
		_animator = GetComponent<Animator>();
		
		RectTransform _rectTransform = GetComponent<RectTransform>();
		
		// Zero offsets put the rectangle's edges exactly on its anchors.
		_rectTransform.offsetMin = new Vector2(0, 0);
		
		_rectTransform.offsetMax = new Vector2(0, 0);
		
    }

    public void ResetObject()
    {
        this.gameObject.SetActive(false);
    }

    public void DisableObject(string gameObjectName)
    {
        // GameObject.Find finds only active objects, so inactive ones are silently ignored.
        GameObject objectToDisable = GameObject.Find(gameObjectName);
        if (objectToDisable != null && objectToDisable.activeSelf)
        {
            objectToDisable.SetActive(false);
        }

    }
}

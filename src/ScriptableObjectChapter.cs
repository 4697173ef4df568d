using UnityEngine;

/// <summary>
/// Holds the chapter asset for the gameplay scene.
/// </summary>
public class ScriptableObjectChapter : MonoBehaviour
{
    public ChapterManager scriptableObj;
}

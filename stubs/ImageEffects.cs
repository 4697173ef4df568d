// Stand-in for UnityStandardAssets.ImageEffects (Unity standard assets): the grayscale camera
// effect, reduced to its enabled flag. Not the real package.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour { }
}

// Stand-in for the Unity Standard Assets (Pro) grayscale image effect: a camera component that
// does nothing but be switched on and off.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour { }

public class GrayscaleEffect : ImageEffectBase { }

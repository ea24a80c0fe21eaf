using UnityEngine;

/// <summary>
/// A sprite the menu (MetaControl) keeps a reference to; it has no behaviour of its own.
/// </summary>
public class FadeSprite : MonoBehaviour
{
}

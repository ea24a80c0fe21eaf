// Stand-in for the Anima2D package's SpriteMeshInstance (a skinned sprite renderer; headless, holds its colour only).
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color = Color.white;
    }
}

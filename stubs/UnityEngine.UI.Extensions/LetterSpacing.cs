// Stand-in for the UI Extensions package's LetterSpacing text effect (headless, holds the spacing only).
namespace UnityEngine.UI.Extensions
{
    public class LetterSpacing : MonoBehaviour
    {
        public float spacing;
    }
}

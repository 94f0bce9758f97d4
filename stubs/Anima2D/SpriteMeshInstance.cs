// Stand-in for Anima2D's sprite mesh: only its colour, as nothing is drawn.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color;
    }
}

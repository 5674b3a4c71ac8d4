/*
 * Groups a directional light's direction, diffuse and specular colours, and specular power into
 * one value type.
 */
using Microsoft.Xna.Framework;

namespace WELBEDOR.GameUtility
{
    public struct DirectionalLight
    {
        public Vector3 Direction { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
    }
}

/*
 * Describes a light for the skinning shader as a mutable struct: position, diffuse and specular
 * colour, specular power and three attenuation coefficients packed in one Vector3. Each assignment
 * copies it, so editing a copy of NullLight leaves NullLight unchanged.
 */
using System;
using Microsoft.Xna.Framework;

namespace SkinningModel
{
    public struct Light
    {
        /// <summary>
        /// Default light at the origin with white diffuse and specular colour and specular power
        /// 1000; the constructor gives it attenuation (1, 0, 0).
        /// </summary>
        public static readonly Light NullLight = new Light(
            Vector3.Zero,
            Vector3.One,
            Vector3.One,
            1000);
        private Vector3 position;
        private Vector3 diffuseColor;
        private Vector3 specularColor;
        private Single specularPower;
        private Vector3 attenuationParameter;
        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }
        public Vector3 DiffuseColor
        {
            get { return this.diffuseColor; }
            set { this.diffuseColor = value; }
        }
        public Vector3 SpecularColor
        {
            get { return this.specularColor; }
            set { this.specularColor = value; }
        }
        public Single SpecularPower
        {
            get { return this.specularPower; }
            set { this.specularPower = value; }
        }
        /// <summary>
        /// Kconstant, Klinear and Kquadratic are views of the X, Y and Z components of
        /// attenuationParameter, so setting AttenuationParameter changes all three at once.
        /// </summary>
        public Single Kconstant
        {
            get { return attenuationParameter.X; }
            set { attenuationParameter.X = value; }
        }
        public Single Klinear
        {
            get { return attenuationParameter.Y; }
            set { attenuationParameter.Y = value; }
        }
        public Single Kquadratic
        {
            get { return attenuationParameter.Z; }
            set { attenuationParameter.Z = value; }
        }
        public Vector3 AttenuationParameter
        {
            get { return this.attenuationParameter; }
            set { this.attenuationParameter = value; }
        }
        public Light(
            Vector3 position,
            Vector3 diffuseColor,
            Vector3 specularColor,
            Single specularPower)
        {
            this.position = position;
            this.diffuseColor = diffuseColor;
            this.specularColor = specularColor;
            this.specularPower = specularPower;
            // Attenuation starts at constant 1, linear 0, quadratic 0 here; a default-initialised
            // Light skips this constructor and has all three at 0.
            attenuationParameter = new Vector3(1, 0, 0);
        }
        /// <summary>
        /// Leaves the attenuation coefficients as they were.
        /// </summary>
        public void SetParameters(
            Vector3 position,
            Vector3 diffuseColor,
            Vector3 specularColor,
            Single specularPower)
        {
            this.Position = position;
            this.DiffuseColor = diffuseColor;
            this.SpecularColor = specularColor;
            this.SpecularPower = specularPower;
        }
    }
}

/*
 * Wraps a compiled skinning effect in typed properties: the constructor builds on the loaded
 * effect and then looks up every named parameter and technique once, and each property then reads
 * or writes the effect parameter behind it. Four lights come from the first four elements of an
 * array of structures named "light", each split into five member handles by the nested
 * LightParameter class. Texture setters for the specular, cube and environment-mask maps also
 * drive an enable flag, so null turns a map off. The four techniques are only exposed here, not
 * applied.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkinningModel
{
    public class SkinModelEffect : Effect
    {
        /// <summary>
        /// Handles cached by GetParameters; each is filled by name lookup, so a property only works
        /// if the effect declares a parameter with exactly that name.
        /// </summary>
        EffectParameter worldParameter;
        EffectParameter viewProjectionParameter;
        EffectParameter ambientColorParameter;
        EffectParameter eyePositionParameter;
        /// <summary>
        /// One handle set per entry of the effect's light array, Light1 to Light4 matching elements
        /// 0 to 3.
        /// </summary>
        LightParameter light1Parameter;
        LightParameter light2Parameter;
        LightParameter light3Parameter;
        LightParameter light4Parameter;
        EffectParameter alphaParameter;
        EffectParameter diffuseTextureParameter;
        EffectParameter specularTextureParameter;
        /// <summary>
        /// This flag and the cube-map and env-mask flags below are shader booleans set only by the
        /// matching texture setters, never through a property of their own.
        /// </summary>
        EffectParameter specularMapEnableParameter;
        EffectParameter skinTextureParameter;
        EffectParameter cubeTextureParameter;
        EffectParameter cubeMapEnableParameter;
        EffectParameter envMaskTextureParameter;
        EffectParameter envMaskEnableParameter;
        EffectParameter viewProjectionTextureParameter;
        EffectParameter lightViewProjectionParameter;
        EffectParameter lightViewProjectionTextureParameter;
        EffectParameter shadowMapParameter;
        EffectParameter depthBiasParameter;
        /// <summary>
        /// Looked up by technique name in GetParameters and exposed read-only through the four
        /// technique properties.
        /// </summary>
        EffectTechnique depthTechnique;
        EffectTechnique renderTechnique;
        EffectTechnique renderWithShadowTechnique;
        EffectTechnique depth_SS_Technique;
        public SkinModelEffect(GraphicsDevice graphicsDevice, Effect effect)
           : base(graphicsDevice, effect)
        {
            // Fills the cached handles once; every property assumes this has run, which is why it
            // sits in the only constructor.
            GetParameters();
        }
        /// <summary>
        /// Getters return the value currently held by the effect parameter, so they reflect the
        /// last value set, whoever set it.
        /// </summary>
        public Matrix World
        {
            get { return this.worldParameter.GetValueMatrix(); }
            set { this.worldParameter.SetValue(value); }
        }
        public Matrix ViewProjection
        {
            get { return this.viewProjectionParameter.GetValueMatrix(); }
            set { this.viewProjectionParameter.SetValue(value); }
        }
        public Matrix ViewProjectionTexture
        {
            get { return this.viewProjectionTextureParameter.GetValueMatrix(); }
            set { this.viewProjectionTextureParameter.SetValue(value); }
        }
        public Vector3 AmbientColor
        {
            get { return this.ambientColorParameter.GetValueVector3(); }
            set { this.ambientColorParameter.SetValue(value); }
        }
        public Vector3 EyePosition
        {
            get { return this.eyePositionParameter.GetValueVector3(); }
            set { this.eyePositionParameter.SetValue(value); }
        }
        /// <summary>
        /// Reading a light copies NullLight and then overwrites all five fields from the effect, so
        /// none of NullLight's own values survive in the result.
        /// </summary>
        public Light Light1
        {
            get
            {
                Light light = Light.NullLight;
                light.Position = this.light1Parameter.Position.GetValueVector3();
                light.DiffuseColor = this.light1Parameter.DiffuseColor.GetValueVector3();
                light.SpecularColor = this.light1Parameter.SpecularColor.GetValueVector3();
                light.SpecularPower = this.light1Parameter.SpecularPower.GetValueSingle();
                light.AttenuationParameter = this.light1Parameter.AttenuationParameter.GetValueVector3();
                return light;
            }
            // Because Light is a struct, effect.Light1.Position = v does not compile; read the
            // light, change the copy and assign it back, which rewrites all five members.
            set
            {
                this.light1Parameter.Position.SetValue(value.Position);
                this.light1Parameter.DiffuseColor.SetValue(value.DiffuseColor);
                this.light1Parameter.SpecularColor.SetValue(value.SpecularColor);
                this.light1Parameter.SpecularPower.SetValue(value.SpecularPower);
                this.light1Parameter.AttenuationParameter.SetValue(value.AttenuationParameter);
            }
        }
        /// <summary>
        /// Same mapping as Light1, for element 1 of the light array.
        /// </summary>
        public Light Light2
        {
            get
            {
                Light light = Light.NullLight;
                light.Position = this.light2Parameter.Position.GetValueVector3();
                light.DiffuseColor = this.light2Parameter.DiffuseColor.GetValueVector3();
                light.SpecularColor = this.light2Parameter.SpecularColor.GetValueVector3();
                light.SpecularPower = this.light2Parameter.SpecularPower.GetValueSingle();
                light.AttenuationParameter = this.light2Parameter.AttenuationParameter.GetValueVector3();
                return light;
            }
            set
            {
                this.light2Parameter.Position.SetValue(value.Position);
                this.light2Parameter.DiffuseColor.SetValue(value.DiffuseColor);
                this.light2Parameter.SpecularColor.SetValue(value.SpecularColor);
                this.light2Parameter.SpecularPower.SetValue(value.SpecularPower);
                this.light2Parameter.AttenuationParameter.SetValue(value.AttenuationParameter);
            }
        }
        /// <summary>
        /// Same mapping, for element 2 of the light array.
        /// </summary>
        public Light Light3
        {
            get
            {
                Light light = Light.NullLight;
                light.Position = this.light3Parameter.Position.GetValueVector3();
                light.DiffuseColor = this.light3Parameter.DiffuseColor.GetValueVector3();
                light.SpecularColor = this.light3Parameter.SpecularColor.GetValueVector3();
                light.SpecularPower = this.light3Parameter.SpecularPower.GetValueSingle();
                light.AttenuationParameter = this.light3Parameter.AttenuationParameter.GetValueVector3();
                return light;
            }
            set
            {
                this.light3Parameter.Position.SetValue(value.Position);
                this.light3Parameter.DiffuseColor.SetValue(value.DiffuseColor);
                this.light3Parameter.SpecularColor.SetValue(value.SpecularColor);
                this.light3Parameter.SpecularPower.SetValue(value.SpecularPower);
                this.light3Parameter.AttenuationParameter.SetValue(value.AttenuationParameter);
            }
        }
        /// <summary>
        /// Same mapping, for element 3 of the light array.
        /// </summary>
        public Light Light4
        {
            get
            {
                Light light = Light.NullLight;
                light.Position = this.light4Parameter.Position.GetValueVector3();
                light.DiffuseColor = this.light4Parameter.DiffuseColor.GetValueVector3();
                light.SpecularColor = this.light4Parameter.SpecularColor.GetValueVector3();
                light.SpecularPower = this.light4Parameter.SpecularPower.GetValueSingle();
                light.AttenuationParameter = this.light4Parameter.AttenuationParameter.GetValueVector3();
                return light;
            }
            set
            {
                this.light4Parameter.Position.SetValue(value.Position);
                this.light4Parameter.DiffuseColor.SetValue(value.DiffuseColor);
                this.light4Parameter.SpecularColor.SetValue(value.SpecularColor);
                this.light4Parameter.SpecularPower.SetValue(value.SpecularPower);
                this.light4Parameter.AttenuationParameter.SetValue(value.AttenuationParameter);
            }
        }
        /// <summary>
        /// Unlike the map textures below, the diffuse texture has no enable flag and is assigned as
        /// given.
        /// </summary>
        public Texture2D DiffuseTexture
        {
            get { return this.diffuseTextureParameter.GetValueTexture2D(); }
            set { this.diffuseTextureParameter.SetValue(value); }
        }
        /// <summary>
        /// Assigning null only sets SpecularMapEnable to false and leaves the texture parameter as
        /// it was, so the getter still returns the last non-null texture.
        /// </summary>
        public Texture2D SpecularTexture
        {
            get { return this.specularTextureParameter.GetValueTexture2D(); }
            set
            {
                if (value == null)
                {
                    this.specularMapEnableParameter.SetValue(false);
                }
                else
                {
                    this.specularMapEnableParameter.SetValue(true);
                    this.specularTextureParameter.SetValue(value);
                }
            }
        }
        /// <summary>
        /// Same pattern as SpecularTexture: a non-null cube map sets CubeMapEnable and binds the
        /// map, while null only clears the flag.
        /// </summary>
        public TextureCube CubeTexture
        {
            get { return this.cubeTextureParameter.GetValueTextureCube(); }
            set
            {
                if (value == null)
                {
                    this.cubeMapEnableParameter.SetValue(false);
                }
                else
                {
                    this.cubeMapEnableParameter.SetValue(true);
                    this.cubeTextureParameter.SetValue(value);
                }
            }
        }
        /// <summary>
        /// Same pattern for the environment mask, driving EnvMaskEnable.
        /// </summary>
        public Texture2D EnvMaskTexture
        {
            get { return this.envMaskTextureParameter.GetValueTexture2D(); }
            set
            {
                if (value == null)
                {
                    this.envMaskEnableParameter.SetValue(false);
                }
                else
                {
                    this.envMaskEnableParameter.SetValue(true);
                    this.envMaskTextureParameter.SetValue(value);
                }
            }
        }
        /// <summary>
        /// Passed to the shader parameter "Alpha" unchanged; no range is enforced here, so 1.5 or
        /// -1 reach the shader as given.
        /// </summary>
        public Single Alpha
        {
            get { return this.alphaParameter.GetValueSingle(); }
            set { this.alphaParameter.SetValue(value); }
        }
        public Matrix LightViewProjection
        {
            get { return this.lightViewProjectionParameter.GetValueMatrix(); }
            set { this.lightViewProjectionParameter.SetValue(value); }
        }
        public Matrix LightViewProjectionTexture
        {
            get { return this.lightViewProjectionTextureParameter.GetValueMatrix(); }
            set { this.lightViewProjectionTextureParameter.SetValue(value); }
        }
        /// <summary>
        /// Bound to the effect parameter named "ShadowTexture", not "ShadowMap".
        /// </summary>
        public Texture2D ShadowMap
        {
            get { return this.shadowMapParameter.GetValueTexture2D(); }
            set { this.shadowMapParameter.SetValue(value); }
        }
        public Texture2D SkinTexture
        {
            get { return this.skinTextureParameter.GetValueTexture2D(); }
            set { this.skinTextureParameter.SetValue(value); }
        }
        /// <summary>
        /// Backed by the lower-case effect parameter "depthBias".
        /// </summary>
        public Single DepthBias
        {
            get { return this.depthBiasParameter.GetValueSingle(); }
            set { this.depthBiasParameter.SetValue(value); }
        }
        /// <summary>
        /// Backed by the technique named Depth_Skin_LS_Technique.
        /// </summary>
        public EffectTechnique DepthTechnique
        {
            get { return this.depthTechnique; }
        }
        public EffectTechnique RenderTechnique
        {
            get { return this.renderTechnique; }
        }
        public EffectTechnique RenderWithShadowTechnique
        {
            get { return this.renderWithShadowTechnique; }
        }
        /// <summary>
        /// Backed by Depth_Skin_SS_Technique and stored in depth_SS_Technique.
        /// </summary>
        public EffectTechnique ScreenSpaceDepthTechnique
        {
            get { return this.depth_SS_Technique; }
        }
        /// <summary>
        /// Resolves every parameter and technique handle by name; each later property access goes
        /// through these handles instead of searching Parameters again.
        /// </summary>
        void GetParameters()
        {
            this.worldParameter = Parameters["World"];
            this.viewProjectionParameter = Parameters["ViewProjection"];
            this.viewProjectionTextureParameter = Parameters["ViewProjectionTexture"];
            this.eyePositionParameter = Parameters["EyePosition"];
            this.ambientColorParameter = Parameters["AmbientColor"];
            // "light" must be an array of structures with at least four elements; each element's
            // StructureMembers holds the named members LightParameter looks up.
            EffectParameter pointLightType = Parameters["light"];
            this.light1Parameter = new LightParameter(pointLightType.Elements[0].StructureMembers);
            this.light2Parameter = new LightParameter(pointLightType.Elements[1].StructureMembers);
            this.light3Parameter = new LightParameter(pointLightType.Elements[2].StructureMembers);
            this.light4Parameter = new LightParameter(pointLightType.Elements[3].StructureMembers);
            // The diffuse texture is the parameter named "Texture".
            this.diffuseTextureParameter = Parameters["Texture"];
            this.specularTextureParameter = Parameters["SpecularTexture"];
            this.specularMapEnableParameter = Parameters["SpecularMapEnable"];
            this.skinTextureParameter = Parameters["SkinTexture"];
            this.cubeTextureParameter = Parameters["CubeTexture"];
            this.cubeMapEnableParameter = Parameters["CubeMapEnable"];
            this.envMaskTextureParameter = Parameters["EnvMaskTexture"];
            this.envMaskEnableParameter = Parameters["EnvMaskEnable"];
            this.alphaParameter = Parameters["Alpha"];
            this.lightViewProjectionParameter = Parameters["LightViewProjection"];
            this.lightViewProjectionTextureParameter = Parameters["LightViewProjectionTexture"];
            this.shadowMapParameter = Parameters["ShadowTexture"];
            this.depthBiasParameter = Parameters["depthBias"];
            // RenderTechnique and RenderWithShadowTechnique map to SkinModelTechnique and
            // SkinModelWithShadowTechnique.
            this.renderTechnique = Techniques["SkinModelTechnique"];
            this.renderWithShadowTechnique = Techniques["SkinModelWithShadowTechnique"];
            this.depthTechnique = Techniques["Depth_Skin_LS_Technique"];
            this.depth_SS_Technique = Techniques["Depth_Skin_SS_Technique"];
        }
        /// <summary>
        /// Groups the five member handles of one light structure so the four lights share one
        /// lookup routine.
        /// </summary>
        class LightParameter { public EffectParameter Position; public EffectParameter DiffuseColor; public EffectParameter SpecularColor; public EffectParameter SpecularPower; public EffectParameter AttenuationParameter;
            public LightParameter(EffectParameterCollection parameter)
            {
                this.Position = parameter["Position"];
                this.DiffuseColor = parameter["DiffuseColor"];
                this.SpecularColor = parameter["SpecularColor"];
                this.SpecularPower = parameter["SpecularPower"];
                // The shader member is named "Attenuation" while the C# field is
                // AttenuationParameter.
                this.AttenuationParameter = parameter["Attenuation"];
            }
        }
    }
}

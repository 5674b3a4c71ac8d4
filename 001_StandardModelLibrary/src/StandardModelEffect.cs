/*
 * Wraps a compiled effect so its shader parameters can be read and written as typed properties.
 * Each getter and setter goes straight to an EffectParameter looked up once by name in the
 * constructor, so the values are stored in the effect itself and nothing is cached on the wrapper.
 * LightParameter does the same for one element of the shader's light array, and
 * StandardModelEffect holds four of them plus one directional light. The three techniques found at
 * construction let the caller switch CurrentTechnique between depth and lighting rendering before
 * StandardModel.Draw runs.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StandardModelLibrary
{
    public class LightParameter
    {
        /// <summary>
        /// Handles to one light structure's members, resolved once so that later property access
        /// needs no name lookups.
        /// </summary>
        EffectParameter positionParam;
        EffectParameter diffuseColorParam;
        EffectParameter specularColorParam;
        EffectParameter specularPowerParam;
        EffectParameter attenuationParam;
        
        /// <summary>
        /// Expects the member collection of one structure with Position, DiffuseColor,
        /// SpecularColor, SpecularPower and Attenuation members; the same class serves every
        /// element of the light array.
        /// </summary>
        public LightParameter(EffectParameterCollection parameter)
        {
            positionParam = parameter["Position"];
            diffuseColorParam = parameter["DiffuseColor"];
            specularColorParam = parameter["SpecularColor"];
            specularPowerParam = parameter["SpecularPower"];
            attenuationParam = parameter["Attenuation"];
        }


        /// <summary>
        /// The getter reads back whatever value the effect currently holds, so it reflects the last
        /// write made through any handle to the same parameter.
        /// </summary>
        public Vector3 Position
        {
            get { return positionParam.GetValueVector3(); }
            set { positionParam.SetValue(value); }
        }
        
        public Vector3 DiffuseColor
        {
            get { return diffuseColorParam.GetValueVector3(); }
            set { diffuseColorParam.SetValue(value); }
        }

        public Vector3 SpecularColor
        {
            get { return specularColorParam.GetValueVector3(); }
            set { specularColorParam.SetValue(value); }
        }

        public float SpecularPower
        {
            get { return specularPowerParam.GetValueSingle(); }
            set { specularPowerParam.SetValue(value); }
        }

        public Vector3 Attenuation
        {
            get { return attenuationParam.GetValueVector3(); }
            set { attenuationParam.SetValue(value); }
        }
    }

    /// <summary>
    /// 標準モデル用のエフェクトクラス
    /// </summary>
    public class StandardModelEffect : Effect
    {
        /// <summary>
        /// Handles filled by the constructor; every property below forwards to one of these rather
        /// than keeping its own copy of the value.
        /// </summary>
        EffectParameter worldParameter;
        EffectParameter viewProjectionParameter;
        EffectParameter viewProjectionTextureParameter;
        EffectParameter ambientColorParameter;
        EffectParameter eyePositionParameter;
        LightParameter light1;
        LightParameter light2;
        LightParameter light3;
        LightParameter light4;
        EffectParameter directionalLightDirection;
        EffectParameter directionalLightDiffuseColor;
        EffectParameter directionalLightSpecularColor;
        EffectParameter directionalLightSpecularPower;
        EffectParameter alpha;
        EffectParameter depthBiasParameter;
        EffectParameter enableNormalMap;
        EffectParameter normalTexture;
        EffectParameter lightViewProjectionParameter;
        EffectParameter lightViewProjectionTextureParameter;
        EffectParameter shadowMapTextureParameter;
        EffectParameter shadowMapSizeParameter;
        EffectTechnique depthTechnique;
        EffectTechnique renderTechnique;
        EffectTechnique depth_SS_Technique;


        /// <summary>
        /// The base constructor builds this effect from the loaded one, and every parameter and
        /// technique name looked up below must exist in the shader.
        /// </summary>
        public StandardModelEffect(GraphicsDevice graphicsDevice, Effect effect)
            : base(graphicsDevice, effect)
        {
            worldParameter = Parameters["World"];
            viewProjectionParameter = Parameters["ViewProjection"];
            viewProjectionTextureParameter = Parameters["ViewProjectionTexture"];            
            eyePositionParameter = Parameters["EyePosition"];
            ambientColorParameter = Parameters["AmbientColor"];
         
            // The light array needs at least four elements, because elements 0 to 3 are bound to
            // Light1 to Light4.
            EffectParameter lightParameter = Parameters["light"];

            light1 = new LightParameter(lightParameter.Elements[0].StructureMembers);
            light2 = new LightParameter(lightParameter.Elements[1].StructureMembers);
            light3 = new LightParameter(lightParameter.Elements[2].StructureMembers);
            light4 = new LightParameter(lightParameter.Elements[3].StructureMembers);

            // The four members of the single directional light structure are bound one by one and
            // exposed as flat properties instead of through a LightParameter.
            directionalLightDirection = Parameters["directionalLight"].StructureMembers["Direction"];
            directionalLightDiffuseColor = Parameters["directionalLight"].StructureMembers["DiffuseColor"];
            directionalLightSpecularColor = Parameters["directionalLight"].StructureMembers["SpecularColor"];
            directionalLightSpecularPower = Parameters["directionalLight"].StructureMembers["SpecularPower"];

            // NormalMapEnable has no property of its own; only the NormalTexture setter changes
            // it.
            enableNormalMap = Parameters["NormalMapEnable"];
            normalTexture = Parameters["NormalTexture"];

            alpha = Parameters["Alpha"];

            depthBiasParameter = Parameters["depthBias"];
         
            shadowMapTextureParameter = Parameters["ShadowTexture"];
            shadowMapSizeParameter = Parameters["shadowMapSize"];


            lightViewProjectionParameter = Parameters["LightViewProjection"];
            lightViewProjectionTextureParameter = Parameters["LightViewProjectionTexture"];

            // These techniques do nothing until the caller assigns one of them to
            // CurrentTechnique, which StandardModel.Draw then runs.
            depthTechnique = Techniques["StandardLightingDepthTechnique"];
            renderTechnique = Techniques["StandardLightingTechnique"];
            depth_SS_Technique = Techniques["StandardLightingDepth_SS_Technique"];
        }

        /// <summary>
        /// ワールド行列を取得／設定します。
        /// </summary>
        public Matrix World
        {
            get { return worldParameter.GetValueMatrix(); }
            set { worldParameter.SetValue(value); }
        }

        /// <summary>
        /// ビュー投影行列を取得／設定します。
        /// </summary>
        public Matrix ViewProjection
        {
            get { return viewProjectionParameter.GetValueMatrix(); }
            set { viewProjectionParameter.SetValue(value); }
        }

        /// <summary>
        /// Kept apart from ViewProjection as its own shader parameter, so the caller sets both
        /// matrices separately.
        /// </summary>
        public Matrix ViewProjectionTexture
        {
            get { return viewProjectionTextureParameter.GetValueMatrix(); }
            set { viewProjectionTextureParameter.SetValue(value); }
        }
        
        public Vector3 AmbientColor
        {
            get { return ambientColorParameter.GetValueVector3(); }
            set {ambientColorParameter.SetValue(value); }        
        }

        public Vector3 EyePosition
        {
            get { return eyePositionParameter.GetValueVector3(); }
            set { eyePositionParameter.SetValue(value);}
        }
        
        /// <summary>
        /// The light properties have no setters: they return the holder made in the constructor,
        /// and values are changed through its setters, which write into this effect.
        /// </summary>
        public LightParameter Light1
        {
            get { return light1; }
        }

        public LightParameter Light2
        {
            get { return light2; }
        }

        public LightParameter Light3
        {
            get { return light3; }
        }

        public LightParameter Light4
        {
            get { return light4; }
        }

        public Vector3 DirectionalLightDirection
        {
            get { return directionalLightDirection.GetValueVector3(); }
            set { directionalLightDirection.SetValue(value); }
        }

        public Vector3 DirectionalLightDiffuseColor
        {
            get { return directionalLightDiffuseColor.GetValueVector3(); }
            set { directionalLightDiffuseColor.SetValue(value); }
        }        

        public Vector3 DirectionalLightSpecularColor
        {
            get { return directionalLightSpecularColor.GetValueVector3(); }
            set { directionalLightSpecularColor.SetValue(value); }
        }
        public float DirectionalLightSpecularPower
        {
            get { return directionalLightSpecularPower.GetValueSingle(); }
            set { directionalLightSpecularPower.SetValue(value); }
        }
        public Texture2D NormalTexture
        {
            get { return normalTexture.GetValueTexture2D(); }
            set {
                // A non-null texture is bound and turns normal mapping on. Null only turns the
                // flag off and leaves the old texture bound, so after setting a texture and then
                // null the getter still returns the first texture.
                if (value != null)
                { 
                    enableNormalMap.SetValue(true);
                    normalTexture.SetValue(value);                     
                }
                else
                {
                    enableNormalMap.SetValue(false);
                }                
            }
        }

        /// <summary>
        /// Stored as one float in the shader's Alpha parameter; the shader alone decides how it is
        /// used.
        /// </summary>
        public float Alpha
        {
            get { return alpha.GetValueSingle(); }
            set { alpha.SetValue(value); }
        }

        public float DepthBias
        {
            get { return depthBiasParameter.GetValueSingle(); }
            set { depthBiasParameter.SetValue(value); }
        }

        /// <summary>
        /// LightViewProjection and LightViewProjectionTexture are two separate shader matrices, and
        /// the caller keeps them consistent with each other.
        /// </summary>
        public Matrix LightViewProjection
        {
            get { return lightViewProjectionParameter.GetValueMatrix(); }
            set { lightViewProjectionParameter.SetValue(value); }
        }

        public Matrix LightViewProjectionTexture
        {
            get { return lightViewProjectionTextureParameter.GetValueMatrix(); }
            set { lightViewProjectionTextureParameter.SetValue(value); }
        }

        /// <summary>
        /// Passed to the shader as a float, so a size of 1024 is sent as 1024f.
        /// </summary>
        public float ShadowMapSize
        {
            get { return shadowMapSizeParameter.GetValueSingle(); }
            set { shadowMapSizeParameter.SetValue(value); }
        }

        public Texture2D ShadowMap
        {
            get { return shadowMapTextureParameter.GetValueTexture2D(); }
            set { shadowMapTextureParameter.SetValue(value); }
        }

        /// <summary>
        /// Returns the handle found at construction; reading it does not change the effect's
        /// current technique.
        /// </summary>
        public EffectTechnique DepthTechnique
        {
            get { return depthTechnique; }
        }

        public EffectTechnique RenderTechnique
        {
            get { return renderTechnique; }
        }

        /// <summary>
        /// Bound to the third looked-up technique, StandardLightingDepth_SS_Technique.
        /// </summary>
        public EffectTechnique ScreenSpaceDepthTechnique
        {
            get { return depth_SS_Technique; }
        }
    }
}

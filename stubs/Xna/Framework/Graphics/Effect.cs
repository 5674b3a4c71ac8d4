// Stands in for XNA Game Studio 3.1's effects (Microsoft.Xna.Framework.Graphics). Not Microsoft's
// code. There is no shader compiler: the effect code is placeholder UTF-8 text, one item a line:
//   technique NAME PASS [PASS...]
//   param NAME | param NAME[COUNT] | param NAME {MEMBER,MEMBER} | param NAME[COUNT] {MEMBER,MEMBER}
// Parameters keep the values set on them; applying an effect draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectPool
    {
    }

    public class Effect : GraphicsResource
    {
        internal readonly GraphicsDevice Device;

        /// <summary>
        /// The options and pool arguments are ignored, so effects made with one pool share no
        /// parameters, unlike XNA, where parameters marked shared are shared through the pool.
        /// </summary>
        public Effect(GraphicsDevice graphicsDevice, byte[] effectCode, CompilerOptions options, EffectPool pool)
        {
            Device = graphicsDevice;
            var parameters = new List<EffectParameter>();
            var techniques = new List<EffectTechnique>();
            foreach (string line in Encoding.UTF8.GetString(effectCode).Split('\n'))
            {
                Match param = Regex.Match(line, @"^\s*param\s+(\w+)\s*(?:\[(\d+)\])?\s*(?:\{(.*)\})?\s*$");
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (param.Success)
                {
                    string[] members = param.Groups[3].Success
                        ? param.Groups[3].Value.Split(',').Select(m => m.Trim()).ToArray() : new string[0];
                    parameters.Add(param.Groups[2].Success
                        ? new EffectParameter(param.Groups[1].Value, Enumerable.Range(0, int.Parse(param.Groups[2].Value))
                            .Select(i => EffectParameter.Create("", members)).ToArray(), null)
                        : EffectParameter.Create(param.Groups[1].Value, members));
                }
                else if (words.Length > 0 && words[0] == "technique")
                {
                    techniques.Add(new EffectTechnique(this, words[1], words.Skip(2).ToArray()));
                }
            }
            Parameters = new EffectParameterCollection(parameters);
            Techniques = new EffectTechniqueCollection(techniques);
            CurrentTechnique = techniques.FirstOrDefault();
        }

        /// <summary>A copy with its own parameter values, taken from cloneSource.</summary>
        protected Effect(GraphicsDevice graphicsDevice, Effect cloneSource)
        {
            Device = graphicsDevice;
            Name = cloneSource.Name;
            Parameters = cloneSource.Parameters.Copy();
            Techniques = new EffectTechniqueCollection(cloneSource.Techniques.Items
                .Select(t => new EffectTechnique(this, t.Name, t.Passes.Items.Select(p => p.Name).ToArray())).ToList());
            CurrentTechnique = cloneSource.CurrentTechnique == null ? null : Techniques[cloneSource.CurrentTechnique.Name];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public virtual Effect Clone(GraphicsDevice device)
        {
            return new Effect(device, this);
        }

        /// <summary>
        /// Begin, End and CommitChanges do nothing here; in XNA they push the effect's state and
        /// changed parameter values to the device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    public sealed class EffectParameter
    {
        object value;

        internal EffectParameter(string name, EffectParameter[] elements, EffectParameter[] structureMembers)
        {
            Name = name;
            Elements = new EffectParameterCollection(elements ?? new EffectParameter[0]);
            StructureMembers = new EffectParameterCollection(structureMembers ?? new EffectParameter[0]);
        }

        internal static EffectParameter Create(string name, string[] members)
        {
            return new EffectParameter(name, null, members.Select(m => new EffectParameter(m, null, null)).ToArray());
        }

        public string Name { get; private set; }
        public EffectParameterCollection Elements { get; private set; }
        public EffectParameterCollection StructureMembers { get; private set; }

        internal EffectParameter Copy()
        {
            return new EffectParameter(Name, Elements.Items.Select(p => p.Copy()).ToArray(),
                StructureMembers.Items.Select(p => p.Copy()).ToArray())
            { value = value is Array array ? array.Clone() : value };
        }

        public void SetValue(bool value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        public void SetValue(float[] value) { this.value = value.Clone(); }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Texture value) { this.value = value; }

        /// <summary>
        /// A value set with another type gives that type's default here, where XNA throws
        /// InvalidCastException on a type mismatch.
        /// </summary>
        T Get<T>() { return value is T ? (T)value : default(T); }

        public bool GetValueBoolean() { return Get<bool>(); }
        public float GetValueSingle() { return Get<float>(); }
        public Vector3 GetValueVector3() { return Get<Vector3>(); }
        public Matrix GetValueMatrix() { return Get<Matrix>(); }
        public Texture2D GetValueTexture2D() { return value as Texture2D; }
        public TextureCube GetValueTextureCube() { return value as TextureCube; }
    }

    public sealed class EffectParameterCollection
    {
        internal readonly IList<EffectParameter> Items;

        internal EffectParameterCollection(IList<EffectParameter> items)
        {
            Items = items;
        }

        /// <summary>Null when the effect has no parameter of that name.</summary>
        public EffectParameter this[string name]
        {
            get { return Items.FirstOrDefault(p => p.Name == name); }
        }

        public EffectParameter this[int index]
        {
            get { return Items[index]; }
        }

        internal EffectParameterCollection Copy()
        {
            return new EffectParameterCollection(Items.Select(p => p.Copy()).ToList());
        }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(Effect effect, string name, string[] passNames)
        {
            Name = name;
            Passes = new EffectPassCollection(passNames.Select(p => new EffectPass(effect, p)).ToList());
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectTechniqueCollection
    {
        internal readonly IList<EffectTechnique> Items;

        internal EffectTechniqueCollection(IList<EffectTechnique> items)
        {
            Items = items;
        }

        /// <summary>Null when the effect has no technique of that name.</summary>
        public EffectTechnique this[string name]
        {
            get { return Items.FirstOrDefault(t => t.Name == name); }
        }
    }

    public sealed class EffectPass
    {
        readonly Effect effect;

        internal EffectPass(Effect effect, string name)
        {
            this.effect = effect;
            Name = name;
        }

        public string Name { get; private set; }

        public void Begin()
        {
            // This only records the effect on the device object, where XNA's pass Begin sets the
            // pass's shaders and render states for drawing.
            effect.Device.ActiveEffect = effect;
        }

        public void End()
        {
            effect.Device.ActiveEffect = null;
        }
    }

    public sealed class EffectPassCollection
    {
        internal readonly IList<EffectPass> Items;

        internal EffectPassCollection(IList<EffectPass> items)
        {
            Items = items;
        }

        public EffectPass this[int index]
        {
            get { return Items[index]; }
        }

        public int Count { get { return Items.Count; } }
    }

    /// <summary>The parameters of XNA's BasicEffect that are used here, kept like any effect's.</summary>
    public class BasicEffect : Effect
    {
        const string Code = "technique BasicEffect BasicEffect\nparam World\nparam View\nparam Projection\n"
            + "param DiffuseColor\nparam Alpha\nparam BasicTexture\nparam TextureEnabled";

        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device, Encoding.UTF8.GetBytes(Code), CompilerOptions.None, effectPool)
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1;
        }

        public Matrix World
        {
            get { return Parameters["World"].GetValueMatrix(); }
            set { Parameters["World"].SetValue(value); }
        }

        public Matrix View
        {
            get { return Parameters["View"].GetValueMatrix(); }
            set { Parameters["View"].SetValue(value); }
        }

        public Matrix Projection
        {
            get { return Parameters["Projection"].GetValueMatrix(); }
            set { Parameters["Projection"].SetValue(value); }
        }

        public Vector3 DiffuseColor
        {
            get { return Parameters["DiffuseColor"].GetValueVector3(); }
            set { Parameters["DiffuseColor"].SetValue(value); }
        }

        public float Alpha
        {
            get { return Parameters["Alpha"].GetValueSingle(); }
            set { Parameters["Alpha"].SetValue(value); }
        }

        public Texture2D Texture
        {
            get { return Parameters["BasicTexture"].GetValueTexture2D(); }
            set { Parameters["BasicTexture"].SetValue(value); }
        }

        public bool TextureEnabled
        {
            get { return Parameters["TextureEnabled"].GetValueBoolean(); }
            set { Parameters["TextureEnabled"].SetValue(value); }
        }
    }
}

// Stands in for XNA 3.1's ContentReader (Microsoft.Xna.Framework.Content). Not Microsoft's code.
// The placeholder .xnb format (written by stubs/ContentTool):
//   "XNBw"; reader count (7-bit int) and the reader names (strings); shared resource count (7-bit int);
//   the asset as an object; then each shared resource as an object.
//   An object is a 7-bit int (0 = null, else 1 + index into the reader names) and what that reader reads.
//   A shared resource reference is a 7-bit int (0 = none, else 1 + shared resource index).
//   Reader names: the stand-in's own (XnaTypeReaders), ListReader[T] / DictionaryReader[K,V] with
//   full type names, or the full name of a ContentTypeReader<T> class (e.g. SkinningModel.SkinModelReader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        readonly Type assetType;
        readonly List<KeyValuePair<int, Action<object>>> sharedResourceFixups = new List<KeyValuePair<int, Action<object>>>();
        ContentTypeReader[] typeReaders;

        internal ContentReader(ContentManager contentManager, Stream input, string assetName, Type assetType)
            : base(input)
        {
            ContentManager = contentManager;
            AssetName = assetName;
            this.assetType = assetType;
        }

        public ContentManager ContentManager { get; private set; }

        public string AssetName { get; private set; }

        internal GraphicsDevice GraphicsDevice
        {
            get { return ((IGraphicsDeviceService)ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice; }
        }

        internal T ReadAsset<T>()
        {
            if (new string(ReadChars(4)) != "XNBw")
            {
                throw new ContentLoadException("\"" + AssetName + "\" is not a placeholder .xnb file.");
            }
            typeReaders = new ContentTypeReader[Read7BitEncodedInt()];
            for (int i = 0; i < typeReaders.Length; i++)
            {
                string name = ReadString();
                if (!ContentManager.TypeReaders.TryGetValue(name, out typeReaders[i]))
                {
                    ContentManager.TypeReaders[name] = typeReaders[i] = XnaTypeReaders.Create(name, FindType);
                }
            }
            object[] sharedResources = new object[Read7BitEncodedInt()];
            T asset = ReadObject<T>();
            for (int i = 0; i < sharedResources.Length; i++)
            {
                sharedResources[i] = ReadObject<object>();
            }
            foreach (KeyValuePair<int, Action<object>> fixup in sharedResourceFixups)
            {
                fixup.Value(sharedResources[fixup.Key]);
            }
            return asset;
        }

        public T ReadObject<T>()
        {
            int typeId = Read7BitEncodedInt();
            return typeId == 0 ? default(T) : (T)typeReaders[typeId - 1].ReadAny(this);
        }

        /// <summary>The callback runs once the whole asset has been read (shared resources come last).</summary>
        public void ReadSharedResource<T>(Action<T> fixup)
        {
            int index = Read7BitEncodedInt();
            if (index > 0)
            {
                sharedResourceFixups.Add(new KeyValuePair<int, Action<object>>(index - 1, value => fixup((T)value)));
            }
        }

        /// <summary>Loads the asset named (relative to this asset's folder) through the same ContentManager.</summary>
        public T ReadExternalReference<T>()
        {
            string name = ReadString();
            return name.Length == 0 ? default(T) : ContentManager.Load<T>(Path.Combine(Path.GetDirectoryName(AssetName.Replace('\\', '/')), name));
        }

        public Matrix ReadMatrix()
        {
            return new Matrix(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        /// <summary>
        /// Finds a type by its full name: in the core library or this stand-in, else in the load context of
        /// the asset's type, then in this stand-in's, so that a game loaded in its own AssemblyLoadContext
        /// gets the readers of its own libraries.
        /// </summary>
        Type FindType(string fullName)
        {
            Type found = Type.GetType(fullName);
            if (found != null)
            {
                return found;
            }
            foreach (Assembly stand in new[] { assetType.Assembly, typeof(ContentManager).Assembly })
            {
                foreach (Assembly assembly in AssemblyLoadContext.GetLoadContext(stand).Assemblies)
                {
                    Type type = assembly.GetType(fullName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new ContentLoadException("\"" + AssetName + "\" names the type " + fullName + ", which no loaded assembly holds.");
        }
    }
}

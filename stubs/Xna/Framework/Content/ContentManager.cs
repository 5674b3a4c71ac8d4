// Stands in for XNA 3.1's ContentManager (Microsoft.Xna.Framework.Content). Not Microsoft's code.
// Reads the placeholder .xnb files that stubs/ContentTool writes (format: see ContentReader).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Caches each loaded asset by its name and disposes every cached IDisposable on Unload.
    /// Dispose here only unloads, so the manager can still load afterwards, whereas XNA's throws
    /// ObjectDisposedException.
    /// </summary>
    public class ContentManager : IDisposable
    {
        readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>();
        internal readonly Dictionary<string, ContentTypeReader> TypeReaders = new Dictionary<string, ContentTypeReader>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }

        /// <summary>Relative to the folder of the running program (AppContext.BaseDirectory).</summary>
        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (loadedAssets.TryGetValue(assetName, out asset))
            {
                return (T)asset;
            }
            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory.Replace('\\', '/'), assetName.Replace('\\', '/') + ".xnb");
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            }
            using (ContentReader input = new ContentReader(this, File.OpenRead(path), assetName, typeof(T)))
            {
                asset = input.ReadAsset<T>();
            }
            GraphicsResource resource = asset as GraphicsResource;
            if (resource != null)
            {
                resource.Name = assetName;
            }
            loadedAssets[assetName] = asset;
            return (T)asset;
        }

        public virtual void Unload()
        {
            foreach (object asset in loadedAssets.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            loadedAssets.Clear();
        }

        public void Dispose()
        {
            Unload();
        }
    }
}

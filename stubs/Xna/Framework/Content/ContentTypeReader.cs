// Stands in for XNA 3.1's content type readers (Microsoft.Xna.Framework.Content). Not Microsoft's code.
using System;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// These readers lack XNA's TargetType and Initialize, and ReadAny always passes default(T) as
    /// existingInstance.
    /// </summary>
    public abstract class ContentTypeReader
    {
        internal abstract object ReadAny(ContentReader input);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        internal override object ReadAny(ContentReader input)
        {
            return Read(input, default(T));
        }

        protected internal abstract T Read(ContentReader input, T existingInstance);
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }
}

// Stands in for GameTime of XNA Game Studio 3.1 (Microsoft.Xna.Framework).
// Not Microsoft's code: written from the calls that the project makes.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }

        internal void Advance(TimeSpan step)
        {
            ElapsedGameTime = step;
            TotalGameTime += step;
        }
    }
}

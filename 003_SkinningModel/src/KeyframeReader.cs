/*
 * Reads a Keyframe from compiled content as bone, time and transform, in that order, and passes
 * them straight to the Keyframe constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinningModel
{
    public class KeyframeReader : ContentTypeReader<Keyframe>
    {
        protected override Keyframe Read(ContentReader input, Keyframe existingInstance)
        {
            Int32 bone = input.ReadObject<Int32>();
            TimeSpan time = input.ReadObject<TimeSpan>();
            Matrix transform = input.ReadObject<Matrix>();
            return new Keyframe(bone, time, transform);
        }
    }
}

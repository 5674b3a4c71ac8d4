/*
 * Rebuilds an AnimationTake from compiled content by reading its name, duration and keyframe list
 * in that fixed order, which has to match the order they were written.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinningModel
{
    public class AnimationTakeReader : ContentTypeReader<AnimationTake>
    {
        protected override AnimationTake Read(ContentReader input, AnimationTake existingInstance)
        {
            String name = input.ReadObject<String>();
            TimeSpan duration = input.ReadObject<TimeSpan>();
            var keyframes = input.ReadObject<System.Collections.Generic.IList<Keyframe>>();
            return new AnimationTake(name, duration, keyframes);
        }
    }
}

/*
 * Holds one immutable animation sample: a bone number, the time it applies at and that bone's
 * transform matrix. All three are set once in the constructor and exposed through read-only
 * properties.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SkinningModel
{
    public class Keyframe
    {
        private Int32 boneValue;
        private TimeSpan timeValue;
        private Matrix transformValue;
        public Keyframe(Int32 bone, TimeSpan time, Matrix transform)
        {
            this.boneValue = bone;
            this.timeValue = time;
            this.transformValue = transform;
        }
        public Int32 Bone
        {
            get { return this.boneValue; }
        }
        public TimeSpan Time
        {
            get { return this.timeValue; }
        }
        public Matrix Transform
        {
            get { return this.transformValue; }
        }
    }
}

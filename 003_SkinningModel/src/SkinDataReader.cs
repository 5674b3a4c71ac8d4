/*
 * Rebuilds SkinData from compiled content by reading, in this order, the take dictionary, bind
 * pose, inverse bind pose, hierarchy and bone names; the order must match how the data was
 * written, because values are read by position, not by name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinningModel
{
    public class SkinDataReader : ContentTypeReader<SkinData>
    {
        protected override SkinData Read(ContentReader input, SkinData existingInstance)
        {
            IDictionary<String, AnimationTake> animationTakes = input.ReadObject<IDictionary<String, AnimationTake>>();
            IList<Matrix> bindPose = input.ReadObject<IList<Matrix>>();
            IList<Matrix> inverseBindPose = input.ReadObject<IList<Matrix>>();
            IList<Int32> hierarchy = input.ReadObject<IList<Int32>>();
            IList<String> boneName = input.ReadObject<IList<String>>();
            return new SkinData(animationTakes, bindPose, inverseBindPose, hierarchy, boneName);
        }
    }
}

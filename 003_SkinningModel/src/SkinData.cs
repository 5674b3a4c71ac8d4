/*
 * Bundles the skinning data of a model: animation takes looked up by name, bind-pose and inverse
 * bind-pose matrices, a skeleton hierarchy of integers and bone names. The constructor stores the
 * given collections by reference without copying or checking them, so their lengths and any later
 * changes by their owner show through the read-only properties.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinningModel
{
    public class SkinData
    {
        private IDictionary<String, AnimationTake> animationTakesValue;
        private IList<Matrix> bindPoseValue;
        private IList<Matrix> inverseBindPoseValue;
        private IList<Int32> skeletonHierarchyValue;
        private IList<String> boneNameValue;
        /// <summary>
        /// Null arguments are accepted and later returned as null.
        /// </summary>
        public SkinData(
            IDictionary<String, AnimationTake> animationTakes,
            IList<Matrix> bindPose,
            IList<Matrix> inverseBindPose,
            IList<Int32> skeletonHierarchy,
            IList<String> boneName)
        {
            this.animationTakesValue = animationTakes;
            this.bindPoseValue = bindPose;
            this.inverseBindPoseValue = inverseBindPose;
            this.skeletonHierarchyValue = skeletonHierarchy;
            this.boneNameValue = boneName;
        }
        public IDictionary<String, AnimationTake> AnimationTakes
        {
            get { return this.animationTakesValue; }
        }
        public IList<Matrix> BindPose
        {
            get { return this.bindPoseValue; }
        }
        public IList<Matrix> InverseBindPose
        {
            get { return this.inverseBindPoseValue; }
        }
        public IList<Int32> SkeletonHierarchy
        {
            get { return this.skeletonHierarchyValue; }
        }
        public IList<String> BoneNames
        {
            get { return this.boneNameValue; }
        }
    }
}

/*
 * Pairs a float value with the time offset at which the collection reaches it.
 */
using System;

namespace WELBEDOR.GameUtility
{
    public class FloatKeyFrame
    {
        public float Value;

        public TimeSpan KeyTime;
    }
}

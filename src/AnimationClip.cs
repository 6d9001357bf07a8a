/*
 * Holds an animation's total duration and its keyframe list, set by the constructor or by the XNA
 * content pipeline through the serialized private setters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;


namespace Rolling_Thunder
{
    /// <summary>
    ///   Just a pure data container class
    /// </summary>
    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        /// <summary>
        /// Gives the content pipeline an instance to fill through the ContentSerializer properties.
        /// </summary>
        private AnimationClip() { }

        [ContentSerializer]
        public TimeSpan Duration { get; private set; }

        [ContentSerializer]
        public List<Keyframe> Keyframes { get; private set; }
    }
}

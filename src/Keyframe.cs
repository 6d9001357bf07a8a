using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Rolling_Thunder
{
    /// <summary>
    /// Just a pure data container class: the transform of one bone at one time of a clip.
    /// </summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        /// <summary>
        /// The parameterless constructor and the private setters let the content serializer build
        /// keyframes when loading.
        /// </summary>
        private Keyframe() { }

        [ContentSerializer]
        public int Bone { get; private set; }

        [ContentSerializer]
        public TimeSpan Time { get; private set; }

        [ContentSerializer]
        public Matrix Transform { get; private set; }
    }
}

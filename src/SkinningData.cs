using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Rolling_Thunder
{
    /// <summary>
    /// This class contains all of the skeleton-related animation playback
    /// data needed by the SkinnedModelProcessor. It is referenced by the
    /// SkinnedModelPipeline, which copies the data out of the imported
    /// model and into this structure, then passes that structure along
    /// to the runtime when XNA deserializes a compiled XNB asset file.
    /// This structure is not part of the runtime animation API; it is
    /// only used for animation data that is stored in the XNB file.
    /// </summary>
    public class SkinningData
    {
        /// <summary>
        /// Stores the given collections by reference, so later changes by the caller show through
        /// these properties.
        /// </summary>
        public SkinningData(Dictionary<string, AnimationClip> animationClips,
                                    List<Matrix> bindPose,
                                    List<Matrix> inverseBindPose,
                                    List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        /// <summary>
        /// Parameterless constructor for the content reader, which builds the object and then fills
        /// the properties itself.
        /// </summary>
        private SkinningData()
        {
        }

        /// <summary>
        /// ContentSerializer lets the reader set these properties through their private setters;
        /// without it they would not be written to or read from the XNB.
        /// </summary>
        [ContentSerializer]
        public Dictionary<string, AnimationClip>
                        AnimationClips { get; private set; }

        [ContentSerializer]
        public List<Matrix> BindPose { get; private set; }

        [ContentSerializer]
        public List<Matrix> InverseBindPose { get; private set; }

        [ContentSerializer]
        public List<int> SkeletonHierarchy { get; private set; }
    }
}

// Stands in for XNA's Xbox avatars: real 1021-byte descriptions; the renderer draws nothing and the animations have no keyframes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male
    }

    public enum AvatarAnimationPreset
    {
        Celebrate,
        Clap,
        FemaleIdleLookAround,
        FemaleLaugh,
        MaleIdleLookAround,
        MaleIdleShiftWeight,
        MaleLaugh,
        Stand3
    }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        static readonly Random random = new Random();

        public AvatarDescription(byte[] data)
        {
            Description = data;
        }

        public byte[] Description { get; }

        public AvatarBodyType BodyType => (AvatarBodyType)(Description[0] & 1);

        public static AvatarDescription CreateRandom()
        {
            byte[] data = new byte[1021];
            lock (random) random.NextBytes(data);
            return new AvatarDescription(data);
        }
    }

    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect = true)
        {
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        /// <summary>
        /// Always true in this stub; XNA's renderer loads the avatar in the background and reports
        /// false until that load finishes.
        /// </summary>
        public bool IsLoaded => true;

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; } = Enumerable.Repeat(Matrix.Identity, 71).ToList().AsReadOnly();

        public AvatarExpression Expression { get; }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }
}

// A plain stand-in for the Unity engine, not the engine: a position in the hierarchy.
using System.Collections;
using System.Collections.Generic;
using Matrix4x4 = System.Numerics.Matrix4x4;

namespace UnityEngine
{
    public sealed class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// This stub can change parent only through SetParent. Unity's parent property also has a
        /// public setter.
        /// </summary>
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Unlike Unity's, which returns its own Matrix4x4, this is a System.Numerics matrix with
        /// row vectors, so it applies scale, rotation, translation, then the parent's matrix.
        /// </summary>
        public Matrix4x4 localToWorldMatrix =>
            Matrix4x4.CreateScale(localScale) * Matrix4x4.CreateFromQuaternion(localRotation) *
            Matrix4x4.CreateTranslation(localPosition) * parentToWorldMatrix;

        private Matrix4x4 parentToWorldMatrix => parent == null ? Matrix4x4.Identity : parent.localToWorldMatrix;

        /// <summary>World space, through the parent chain.</summary>
        public Vector3 position
        {
            get => localToWorldMatrix.Translation;
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Matrix4x4.Invert(localToWorldMatrix, out Matrix4x4 worldToLocal);
            return System.Numerics.Vector3.Transform(point, worldToLocal);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Matrix4x4 world = localToWorldMatrix;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            Matrix4x4.Invert(parentToWorldMatrix, out Matrix4x4 parentToLocal);
            Matrix4x4.Decompose(world * parentToLocal, out System.Numerics.Vector3 scale,
                out System.Numerics.Quaternion rotation, out System.Numerics.Vector3 translation);
            localScale = scale;
            localRotation = rotation;
            localPosition = translation;
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }
}

// Stand-in for AR Foundation (UnityEngine.XR.ARFoundation, UnityEngine.XR.ARSubsystems) and UnityEngine.Pose: the
// members the app calls. There is no AR device here: no plane is ever detected and a raycast finds nothing. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    }
}

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum TrackableType
    {
        None = 0,
        PlaneWithinPolygon = 1, PlaneWithinBounds = 2, PlaneWithinInfinity = 4, PlaneEstimated = 8,
        Planes = PlaneWithinPolygon | PlaneWithinBounds | PlaneWithinInfinity | PlaneEstimated,
        FeaturePoint = 16, Image = 32, Face = 64, Depth = 128,
        AllTypes = Planes | FeaturePoint | Image | Face | Depth
    }
}

namespace UnityEngine.XR.ARFoundation
{
    using UnityEngine.XR.ARSubsystems;

    public struct ARRaycastHit
    {
        public Pose pose { get; }
        public ARRaycastHit(Pose pose) { this.pose = pose; }
    }

    public sealed class ARSession : MonoBehaviour
    {
        /// <summary>Forgets what was tracked; there is nothing tracked here.</summary>
        public void Reset() { }
    }

    public class ARPlane : MonoBehaviour { }

    public struct TrackableCollection<T> : IEnumerable<T>
    {
        readonly List<T> items;
        internal TrackableCollection(List<T> items) { this.items = items; }
        public IEnumerator<T> GetEnumerator() => (items ?? new List<T>()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ARPlaneManager : MonoBehaviour
    {
        readonly List<ARPlane> planes = new();
        /// <summary>The detected planes: none, as there is no device to detect them.</summary>
        public TrackableCollection<ARPlane> trackables => new(planes);
    }

    public sealed class ARRaycastManager : MonoBehaviour
    {
        [SerializeField] GameObject m_RaycastPrefab;
        public GameObject raycastPrefab { get => m_RaycastPrefab; set => m_RaycastPrefab = value; }

        /// <summary>Clears hitResults and finds nothing: there is no camera image and no detected plane.</summary>
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.AllTypes)
        {
            hitResults.Clear();
            return false;
        }
    }
}

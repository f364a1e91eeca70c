/*
 * On each frame that has a touch, raycasts from the first touch point against detected plane
 * polygons; the first hit spawns the prefab at the hit pose and turns off plane detection, hiding
 * every plane. Every hit, first or later, fires placementUpdate, whose only listener hides
 * visualObject. Destroying this component removes the spawned object and resets the AR session.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using UnityEngine.Events;

[RequireComponent(typeof(ARRaycastManager))]
public class PlaceOnPlane : MonoBehaviour
{


    /// <summary>
    /// Static, so it is shared by every instance; each Raycast call refills it.
    /// </summary>
    static List<ARRaycastHit> s_Hits = new List<ARRaycastHit>();
    UnityEvent placementUpdate;

    [SerializeField]
    [Tooltip("Instantiates this prefab on a plane at the touch location.")]
    GameObject m_PlacedPrefab;
    [SerializeField]
    GameObject visualObject;
    [SerializeField]
    ARSession session;

    ARPlaneManager m_ARPlaneManager;
    ARRaycastManager m_RaycastManager;
    bool isSpawnObj;
    public GameObject placedPrefab
    {
        get { return m_PlacedPrefab; }
        set { m_PlacedPrefab = value; }
    }
    public GameObject spawnedObject { get; private set; }

    void Awake()
    {
        m_RaycastManager = GetComponent<ARRaycastManager>();
        m_ARPlaneManager = GetComponent<ARPlaneManager>();
        if (placementUpdate == null)
            placementUpdate = new UnityEvent();
        placementUpdate.AddListener(DiableVisual);
        isSpawnObj = false;
    }

    bool TryGetTouchPosition(out Vector2 touchPosition)
    {
        if (Input.touchCount > 0)
        {
            touchPosition = Input.GetTouch(0).position;
            return true;
        }

        touchPosition = default;
        return false;
    }

    void Update()
    {
        if (!TryGetTouchPosition(out Vector2 touchPosition))
            return;

        // Returns true only when something was hit; PlaneWithinPolygon limits hits to points
        // inside a detected plane's boundary.
        if (m_RaycastManager.Raycast(touchPosition, s_Hits, TrackableType.PlaneWithinPolygon))
        {
            var hitPose = s_Hits[0].pose;

            // Only the first hit spawns; later touches neither move nor replace the object.
            if (spawnedObject == null)
            {
                spawnedObject = GameObject.Instantiate(m_PlacedPrefab, hitPose.position, hitPose.rotation);
                PlaneDetectionStop();
            }
            placementUpdate.Invoke();
        }
    }
    public void DiableVisual()
    {
        visualObject.SetActive(false);
    }
    void PlaneDetectionStop()
    {
        // The manager is disabled first, so the check below always hides every plane.
        m_ARPlaneManager.enabled = false;
        if (m_ARPlaneManager.enabled)
        {
            SetAllPlanesActive(true);
        }
        else
        {
            SetAllPlanesActive(false);
        }
    }

    void SetAllPlanesActive(bool value)
    {
        foreach (var plane in m_ARPlaneManager.trackables)
        {
            plane.gameObject.SetActive(value);
        }

    }

    void OnDestroy()
    {
        Debug.Log($"ARPlaceCube : OnDestroy");
        if (spawnedObject != null)
        {
            Destroy(spawnedObject);
            // The session is reset only when an object had been spawned.
            session.Reset();

        }
    }
    void ResetARSession()
    {
        StartCoroutine(DoReset());

    }

    IEnumerator DoReset()
    {
        yield return null;
    }

}

/*
 * Places a single copy of the AR raycast manager's prefab at a raycast hit, then switches off
 * plane detection and hides every tracked plane. One shared flag lets only the first successful
 * placement through, whichever placement method makes it. The spawned object is kept in
 * brickObject and destroyed along with this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public class ARPlaceCube : MonoBehaviour
{
    [SerializeField]
    private ARRaycastManager raycastManager;
    [SerializeField]
    private PlacementIndicator PlacementIndicator;
    [SerializeField]
    private Camera arCamera;
    private static List<ARRaycastHit> hits = new List<ARRaycastHit>();
    private bool isPlacing = false;
    private ARPlaneManager m_ARPlaneManager;
    private Vector2 touchPosition;
    private bool touchHold;
    /// <summary>
    /// Set by the first placement and never cleared, so every later placement call does nothing for
    /// the life of this component.
    /// </summary>
    private bool isSpawnObj = false;
    private GameObject brickObject;
    private void Awake()
    {
        // The plane manager must sit on this same GameObject, because stopping plane detection
        // reads its trackables.
        m_ARPlaneManager = GetComponent<ARPlaneManager>();
        brickObject = null;
    }

    public void PlaceObject(ARRaycastHit raycastHit)
    {
        if (!isSpawnObj)
        {
            isSpawnObj = true;
            var spawnPositon = raycastHit.pose.position;
            var spawnRotation = raycastHit.pose.rotation;
            brickObject = GameObject.Instantiate(raycastManager.raycastPrefab, spawnPositon, spawnRotation);
            PlaneDetectionStop();
            StartCoroutine(SetIsPlacingToFalseWithDelay());
        }
    }
    private void PlaceObjectByRay(ARRaycastHit raycastHit)
    {
        List<ARRaycastHit> hits = new List<ARRaycastHit>();
        // Casts from the stored touchPosition field, not from the hit passed in, and against every
        // trackable type.
        raycastManager.Raycast(touchPosition, hits, TrackableType.AllTypes);
        // Only marks placement as done and stops detection; no object is created on this path.
        if (hits.Count > 0 && !isSpawnObj)
        {
            isSpawnObj = true;
            PlaneDetectionStop();
        }
        StartCoroutine(SetIsPlacingToFalseWithDelay());
    }
    private void PlaceObject(Vector2 touchPosition)
    {
        List<ARRaycastHit> hits = new List<ARRaycastHit>();
        raycastManager.Raycast(touchPosition, hits, UnityEngine.XR.ARSubsystems.TrackableType.AllTypes);
        if (hits.Count > 0 && !isSpawnObj)
        {
            isSpawnObj = true;
            // Takes the first hit, which ARFoundation sorts nearest first.
            var spawnPositon = hits[0].pose.position;
            var spawnRotation = hits[0].pose.rotation;
            brickObject = GameObject.Instantiate(raycastManager.raycastPrefab, spawnPositon, spawnRotation);
            PlaneDetectionStop();
        }
    }
    private IEnumerator SetIsPlacingToFalseWithDelay()
    {
        yield return new WaitForSeconds(0.1f);
    }
    void SetAllPlanesActive(bool value)
    {
        foreach (var plane in m_ARPlaneManager.trackables)
        {
            plane.gameObject.SetActive(value);
        }

    }
    void PlaneDetectionStop()
    {
        // The manager is disabled first, so the check below always takes the else branch and hides
        // every plane.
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
    void OnDestroy()
    {
        Debug.Log($"ARPlaceCube : OnDestroy");
        if (brickObject != null)
        {
            Destroy(brickObject);
        }
    }
}

/*
 * Each frame casts an AR ray from the screen centre against detected planes and moves this object
 * to the first hit's pose, showing its first child as the visual once a plane has been found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public class PlacementIndicator : MonoBehaviour
{
    private ARRaycastManager rayManager;

    [SerializeField]
    private GameObject visual;
    // Start is called before the first frame update
    void Start()
    {
        rayManager = FindObjectOfType<ARRaycastManager>();
        // The serialized value is replaced here, so the object needs at least one child.
        visual = transform.GetChild(0).gameObject;
        visual.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        List<ARRaycastHit> hits = new();
        rayManager.Raycast(new Vector2(Screen.width /2, Screen.height/2), hits, TrackableType.Planes);

        // When nothing is hit, the last pose is kept and the visual stays as it was.
        if (hits.Count > 0)
        {
            transform.position = hits[0].pose.position;
            transform.rotation = hits[0].pose.rotation;

            if (!visual.activeInHierarchy)
            {
                visual.SetActive(true);
            }
        }
    }
}

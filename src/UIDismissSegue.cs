using UIToolkit.UI;
using UnityEngine;

/// <summary>
/// Attached to a scene object, it holds no state and runs nothing in either callback.
/// </summary>
public class UIDismissSegue : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

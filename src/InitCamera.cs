/*
 * On screens more than 2.1 times taller than wide, replaces the camera's orthographic size with
 * the serialized size, once at start.
 */
using UnityEngine;

public class InitCamera : MonoBehaviour
{
    [SerializeField]
    private float size;

	void Start ()
    {
        if ((float)Screen.height / (float)Screen.width > 2.1f)
        {
            gameObject.GetComponent<Camera>().orthographicSize = size;
        }
    }
	
	void Update ()
    {
	
	}
}

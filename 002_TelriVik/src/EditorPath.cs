/*
 * Holds the waypoint transforms of a path and a ray colour. Start appends the initial path_objs to
 * path_original. InversePath reverses path_objs in place, and SetToOriginalPath rebuilds path_objs
 * from path_original.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorPath : MonoBehaviour
{
    public Color rayColor = Color.white;
    public List<Transform> path_objs = new List<Transform>();
    [SerializeField] private List<Transform> path_original = new List<Transform>();

    public void Start()
    {
        foreach (Transform parentTransform in path_objs)
        {
            path_original.Add(parentTransform);
        }
    }

    public void InversePath()
    {
        path_objs.Reverse();
    }

    public void SetToOriginalPath()
    {
        path_objs.Clear();
        foreach (Transform parentTransform in path_original)
        {
            path_objs.Add(parentTransform);
        }
    }
}

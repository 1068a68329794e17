/*
 * At start, adds a penalty of 400 to the A* graph inside the collider bounds of each object tagged
 * "Bounds", making paths through those areas costlier.
 */
using UnityEngine;
using Pathfinding;

public class PathfinderRouting : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        GameObject[] bounds = GameObject.FindGameObjectsWithTag("Bounds");

        foreach (GameObject bound in bounds)
        {
            GraphUpdateObject go = new GraphUpdateObject(bound.GetComponent<Collider>().bounds);
        
            go.addPenalty = 400;
            AstarPath.active.UpdateGraphs(go);
        }
    }
    
    // Update is called once per frame
    void Update ()
    {
	    
	}
}

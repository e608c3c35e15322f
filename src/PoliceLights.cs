/*
 * Spawns one copy of the assigned prefab when this object starts.
 */
using UnityEngine;

public class PoliceLights : MonoBehaviour 
{
    public GameObject policeLights;
    void Start()
    {
        Instantiate(policeLights);
    }
    
}

using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour {
 
    // Set the sorting layer name to the one you want your particle system to render in.
    public string sortingLayerName;
     
    // Use this for initialization
    void Start () 
    {
        // Applied once in Start. Changing sortingLayerName later has no effect.
        particleSystem.renderer.sortingLayerName = sortingLayerName;
    }
}

/*
 * MonoBehaviour whose Start and Update bodies are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class MenuAbility : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

/*
 * Keeps its game object alive across scene loads from Awake onward.
 */
using UnityEngine;


public class DontDestroyObject : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad( gameObject );
    }
}

/*
 * A MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class Board : MonoBehaviour {
    void Start ()
    {
	
	}
	
	void Update ()
    {
	    	
	}
}

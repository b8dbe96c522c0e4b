/*
 * Marks this component's game object to survive scene loads, on wake.
 */
using UnityEngine;

public class DontDestroyOnLoadComp : MonoBehaviour {
	
	void Awake() { 
		DontDestroyOnLoad(this); 
	} 
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Destroys its own GameObject timeToDestroy seconds after Start, using a coroutine that waits
/// once.
/// </summary>
public class Destroyer : MonoBehaviour {

    public float timeToDestroy;

	// Use this for initialization
	void Start () {
        StartCoroutine(Destruct()); 
	}
	
	IEnumerator Destruct()
    {
        yield return new WaitForSeconds(timeToDestroy);
        Destroy(this.gameObject);
    }
}

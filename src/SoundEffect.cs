using UnityEngine;
using System.Collections;

/*
	This script destroys game objects with audio once the audio
	is finished playing.
*/

public class SoundEffect : MonoBehaviour {
	
	// Starts the sound effect
	void Start () 
	{
		// Start audio.
		audio.Play();
		
		// Call the destruction coroutine.
		StartCoroutine(DestroyAfterDelay(audio.clip.length));
    }
	
	IEnumerator DestroyAfterDelay(float delay)
	{
		// Wait for the audio to fully run, than destroy the object.
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}
}

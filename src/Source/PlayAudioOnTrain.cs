/*
 * Plays this object's AudioSource when a Player-tagged collider enters whose TrainMovement is not
 * a wagon.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class PlayAudioOnTrain : MonoBehaviour {
	public virtual void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player") {
			TrainMovement movementscript;
			movementscript = other.GetComponent<TrainMovement> ();
			if (!(movementscript.is_wagon)) {
				audio.Play ();
			}
		}
	}
}

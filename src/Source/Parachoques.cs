/*
 * Sets chocando when a car-tagged collider enters the trigger and clears it when any car leaves,
 * since it is a flag and not a count.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Parachoques : MonoBehaviour {
	public bool chocando;

	public virtual void Start ()
	{
		this.chocando = false;
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		if (other.tag == "car") {
			this.chocando = true;
		}
	}

	public virtual void OnTriggerExit (Collider other)
	{
		if (other.tag == "car") {
			this.chocando = false;
		}
	}
}

using System;
using UnityEngine;

[System.Serializable]
public class Parachoques : MonoBehaviour {
	public bool chocando;

	public override void Start ()
	{
		this.chocando = false;
	}

	public override void OnTriggerEnter (Collider other)
	{
		if (other.tag == "car") {
			this.chocando = true;
		}
	}

	public override void OnTriggerExit (Collider other)
	{
		if (other.tag == "car") {
			this.chocando = false;
		}
	}
}

/*
 * Registers a 1x1 crossing piece in the shared ViasIndex grid. It gives each wheel point that
 * enters the piece track code 3, and each one that leaves track code 0, together with the piece's
 * right vector, position and yaw.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Railway_1x1_cross : Railway {
	private TrainMovement mov;

	public override void Start ()
	{
		int x;
		int z;
		// The grid cell is the world position divided by 5 and rounded, so x=12.4 maps to cell 2.
		x = (int)Mathf.Round ((transform.position.x / 5f));
		z = (int)Mathf.Round ((transform.position.z / 5f));
		ViasIndex.getInstance ().addViaIndex (x, z, this);
	}
	
	public override void Update (){
	}
	
	public override void OnTriggerEnterNew (GameObject other){
		if (other.tag == "trainpoint") {
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (3, transform.rotation * Vector3.right, transform.position.x, transform.position.z, transform.rotation.ToEulerAngles ().y, false);
		}
	}
	
	public override void OnTriggerExitNew (GameObject other){
		if (other.tag == "trainpoint") {
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (0, transform.rotation * Vector3.right, transform.position.x, transform.position.z, transform.rotation.ToEulerAngles ().y, false);
		}
	}
}

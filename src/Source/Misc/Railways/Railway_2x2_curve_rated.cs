/*
 * A 2x2 curved rail piece that computes its curve centre and yaw once in Start and registers four
 * grid cells. Wheel points get code 2 with that centre on entry and code 0 on exit.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Railway_2x2_curve : Railway {
	public float ang;
	public float cx;
	public float cz;

	public override void Start ()
	{
		ang = transform.rotation.ToEulerAngles ().y;
		// For ang=0 the angle is 5π/4, so cx and cz are each the position plus about 5.3 (7.5 ×
		// 0.707).
		cx = transform.position.x - 7.5f * Mathf.Cos (-ang + 0.7853981633974483f + Mathf.PI);
		cz = transform.position.z - 7.5f * Mathf.Sin (-ang + 0.7853981633974483f + Mathf.PI);
		int x = (int)Mathf.Round (((transform.position.x - 2.5f) / 5));
		int z = (int)Mathf.Round (((transform.position.z - 2.5f) / 5));
		ViasIndex.getInstance ().addViaIndex (x, z, this);
		ViasIndex.getInstance ().addViaIndex ((x + 1), z, this);
		ViasIndex.getInstance ().addViaIndex ((x + 1), (z + 1), this);
		ViasIndex.getInstance ().addViaIndex (x, (z + 1), this);
	}
	
	public override void OnTriggerEnterNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (2, transform.rotation * Vector3.right, cx, cz, ang, false);
		}
	}
	
	public override void OnTriggerExitNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (0, transform.rotation * Vector3.right, cx, cz, ang, false);
		}
	}
}

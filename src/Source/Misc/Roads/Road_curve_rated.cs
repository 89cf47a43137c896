/*
 * A curved road piece that derives its curve centre from its yaw and registers the cells it covers
 * for the quarter turn it faces. Car wheel points get code 2 with that centre on entry and code 0
 * on exit.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Road_curve : Road {
	public float ang;
	public float cx;
	public float cz;
	public int iang;
	
	public override void Start (){
		ang = transform.rotation.ToEulerAngles ().y;
		// The angle works out to -ang - π/4, so for ang=0 cx is about position.x - 7.07 and cz
		// about position.z + 7.07, on a radius of 10.
		cx = (transform.position.x - 10 * Mathf.Cos (-ang + (0.7853981633974483f - 1.5707963267948966f)));
		cz = (transform.position.z - 10 * Mathf.Sin (-ang + (0.7853981633974483f - 1.5707963267948966f)));
		int x = (int)Mathf.Round (((transform.position.x - 2.5f) / 5));
		int z = (int)Mathf.Round (((transform.position.z - 2.5f) / 5));
		// The yaw is rounded to quarter turns, so ang=π/2 gives 1; values outside 0 to 3 register
		// no cells.
		iang = (int)Mathf.Round ((ang * 2 / Mathf.PI));
		if ((iang == 0)) {
			// Each quarter turn registers seven distinct cells: three of the 2x2 block with one
			// corner left out, plus two cells beyond each of two sides. For 0 the corner left out
			// is (x, z+1) and the extra cells lie at z-1 and x+2.
			ViasIndex.getInstance ().addRoadIndex (x, z, this);
			ViasIndex.getInstance ().addRoadIndex ((x + 1), z, this);
			ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 1), this);
			ViasIndex.getInstance ().addRoadIndex (x, z, this);
			ViasIndex.getInstance ().addRoadIndex ((x + 1), z, this);
			ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 1), this);
			ViasIndex.getInstance ().addRoadIndex (x, (z - 1), this);
			ViasIndex.getInstance ().addRoadIndex ((x + 1), (z - 1), this);
			ViasIndex.getInstance ().addRoadIndex ((x + 2), z, this);
			ViasIndex.getInstance ().addRoadIndex ((x + 2), (z + 1), this);
		} else {
			if ((iang == 1)) {
				ViasIndex.getInstance ().addRoadIndex (x, z, this);
				ViasIndex.getInstance ().addRoadIndex ((x + 1), z, this);
				ViasIndex.getInstance ().addRoadIndex (x, (z + 1), this);
				ViasIndex.getInstance ().addRoadIndex ((x - 1), z, this);
				ViasIndex.getInstance ().addRoadIndex ((x - 1), (z + 1), this);
				ViasIndex.getInstance ().addRoadIndex (x, (z - 1), this);
				ViasIndex.getInstance ().addRoadIndex ((x + 1), (z - 1), this);
			} else {
				if ((iang == 2)) {
					ViasIndex.getInstance ().addRoadIndex (x, z, this);
					ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 1), this);
					ViasIndex.getInstance ().addRoadIndex (x, (z + 1), this);
					ViasIndex.getInstance ().addRoadIndex (x, (z + 2), this);
					ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 2), this);
					ViasIndex.getInstance ().addRoadIndex ((x - 1), (z + 1), this);
					ViasIndex.getInstance ().addRoadIndex ((x - 1), z, this);
				} else {
					if ((iang == 3)) {
						ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 1), this);
						ViasIndex.getInstance ().addRoadIndex (x, (z + 1), this);
						ViasIndex.getInstance ().addRoadIndex ((x + 1), z, this);
						ViasIndex.getInstance ().addRoadIndex ((x + 2), z, this);
						ViasIndex.getInstance ().addRoadIndex ((x + 2), (z + 1), this);
						ViasIndex.getInstance ().addRoadIndex (x, (z + 2), this);
						ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 2), this);
					}
				}
			}
		}
	}

	public override void OnTriggerEnterNew (GameObject other)
	{
		if ((other.tag == "trainpoint")) {
			CarWheelsMove wm;
			wm = other.GetComponent<CarWheelsMove> ();
			// Entry uses the centre and yaw fixed in Start, so moving the piece afterwards does
			// not move the curve.
			wm.setTipoVia (2, transform.rotation * Vector3.right, cx, cz, ang, false);
		}
	}

	public override void OnTriggerExitNew (GameObject other)
	{
		if ((other.tag == "trainpoint")) {
			CarWheelsMove wm;
			wm = other.GetComponent<CarWheelsMove> ();
			wm.setTipoVia (0, transform.rotation * Vector3.right, cx, cz, ang, false);
		}
	}
}

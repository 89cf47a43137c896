/*
 * Cow scenery. Start gives each animation a random phase so cows do not move in step.
 * moverseunpoquito makes the cow wander with iTween, and blow throws it with physics. While
 * gravity is on, Update keeps the shadow under the mesh at ground height.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Cow : MonoBehaviour {

public bool ha_cantado = false;


	void Start () {
		foreach (AnimationState anim in animation){
			// A random start time for each animation keeps neighbouring cows out of step.
			anim.normalizedTime = Random.value;
		}		
	}
	
	public virtual void cantar (){
	}
	
	public virtual void moverseunpoquito (){
		Hashtable hash = new Hashtable();
		// Targets a point 10 units further along x. The oncomplete callback calls this method
		// again, so the cow keeps moving on after each one-second delay.
		hash.Add("x", transform.position.x+10);
		hash.Add("y", transform.position.y);
		hash.Add("z", transform.position.z);
		hash.Add("speed", 1);
		hash.Add("axis", "y");
		hash.Add("delay", 1);
		hash.Add("orienttopath", true);
		hash.Add("oncomplete", "moverseunpoquito");
		iTween.MoveTo (gameObject, hash);
	}
	
	/// <summary>
	/// Turns on gravity and gives the cow velocity v. Update uses the gravity flag to tell that the
	/// cow is airborne.
	/// </summary>
	public virtual void blow ( Vector3 v  ){
		rigidbody.useGravity = true;
		rigidbody.velocity = v;
	}
	
	public virtual void Update (){ 
		if(rigidbody.useGravity){
			Vector3 shadowPos = transform.FindChild("cowshadow").position;
			shadowPos.x = transform.FindChild("cow_fuf_unfold3d").position.x;
			transform.FindChild("cowshadow").position = shadowPos;
			shadowPos = transform.FindChild("cowshadow").position;
			shadowPos.z = transform.FindChild("cow_fuf_unfold3d").position.z;
			transform.FindChild("cowshadow").position = shadowPos;
			shadowPos = transform.FindChild("cowshadow").position;
			// Keeps the shadow just above the ground while it follows the mesh in x and z.
			shadowPos.y = 0.1f;
			transform.FindChild("cowshadow").position = shadowPos;
		}
    }
}

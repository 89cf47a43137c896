/*
 * Moves a train or wagon along its track each physics step by moving its front and rear wheel
 * points and placing the body midway between them, turned to face from the rear point to the front
 * one. A locomotive speeds up toward maxSpeed unless its front point reports braking. While
 * braking it slows, and if it stops at a point that is not a semaphore it records once whether
 * that track's colour matches its own. A wagon takes its locomotive's speed instead. When either
 * point derails, or the body hits a "Player" or "car" collider, descarrilar hands the body to
 * physics, and from then on FixedUpdate only counts the time since.
 */
using UnityEngine;

         [System.Serializable]
         [RequireComponent (typeof (Rigidbody))]
public class TrainMovement : MonoBehaviour
{  

    public float maxSpeed = 5.0f;
    public float walkingSnappyness = 2.0f;
	
	public int color;
	public bool is_wagon;
	
	//la locomotora que tira del vagon
	public TrainMovement locomotora;
	
	float y_pos;
	
	[HideInInspector] public int descarrilado=0;
	[HideInInspector] public float tiempo_descarrilado=0;
	
	[HideInInspector] public float vel_act=0;
	
	[HideInInspector] public bool finalizado=false;
	[HideInInspector] public bool finalizado_ok=false;
	
	TrainWheelsMove train_del;
	TrainWheelsMove train_tras;
	
	void Start () {
		
		// The train keeps its starting height; FixedUpdate changes only x and z.
		y_pos = transform.position.y;
		
		Transform obj = transform.Find("TrainPointDel");
		train_del = obj.GetComponent<TrainWheelsMove>();
		
		Transform obj2 = transform.Find("TrainPointTras");
		train_tras = obj2.GetComponent<TrainWheelsMove>();
		
		// Each wheel point is given the other one, so the two points know about each other as they
		// move.
		train_del.setOtherWheels(train_tras);
		train_tras.setOtherWheels(train_del);
		vel_act=0;
		
		descarrilado=0;
		finalizado=false;
		finalizado_ok=false;
	}
	
	void FixedUpdate ()    
	{
		
		if (descarrilado==0){
		
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so with snappiness 2 and a
			// 0.02 s step the speed rises by 0.04 per step and reaches a maxSpeed of 5 after 125
			// steps (2.5 s).
			float ss = walkingSnappyness*Time.deltaTime;
			
			if (is_wagon){
				// A wagon gets the speed from this step or from the previous one, depending on
				// whether its locomotive's FixedUpdate ran first.
				vel_act = locomotora.vel_act;
			}
			//rueda delantera
			else if (train_del.frenando){
				//Frenar
				vel_act -= 5.5f*ss*train_del.frenado_velocidad;
				
				// Braking takes off 5.5·ss·frenado_velocidad per step; with ss 0.04 and a rate of
				// 1, that is 0.22 per step, so a train at 5 stops in about 23 steps.
				if (vel_act<=0){ 
					vel_act=0;
					//final de la linea: no es estacion, banco ni semaforo
					if (!train_del.is_semaf && !finalizado){
						// The flag stops the result from being taken again on later steps.
						finalizado = true;
						finalizado_ok = (train_del.color_via==color);
					}
				}
			}
			else{
				//Acelerar
				vel_act += ss;
				if (vel_act>maxSpeed) vel_act=maxSpeed;
			}
			
			
			train_del.moveNextPoint(vel_act);
			
			//rueda trasera
			train_tras.moveNextPoint(vel_act);
			
			
			// Both points move before the check, and a derail skips the commit below, so the body
			// keeps its last good pose.
			if(train_del.descarrilar || train_tras.descarrilar){
				descarrilar();
			}
			else{
				train_del.lastx = train_del.nextx;
				train_del.lastz = train_del.nextz;
				train_tras.lastx = train_tras.nextx;
				train_tras.lastz = train_tras.nextz;
				
				Vector3 pos = transform.position;
				pos.x = (train_del.nextx+train_tras.nextx)/2;
				pos.y = y_pos;
				pos.z = (train_del.nextz+train_tras.nextz)/2;
				transform.position = pos;
				
				// The angle is measured from +x toward +z, while Unity's yaw turns from +z toward
				// +x. For a front point straight ahead on +z, angx is π/2 and the rotation is 0,
				// so the train faces +z.
				float angx = Mathf.Atan2(train_del.nextz - train_tras.nextz , train_del.nextx - train_tras.nextx);	
				transform.rotation = Quaternion.AxisAngle(Vector3.up,-angx+1.5707964f);
				
			}
		
		}
		else{
			tiempo_descarrilado += Time.deltaTime;
		}
		
	}
	
	
	public void descarrilar(){
		// The guard makes repeated calls (for example, the other train calling back through
		// SendMessage) keep the timer and the velocity from the first call.
		if(descarrilado!=1){
			descarrilado = 1;
			tiempo_descarrilado = 0;
			rigidbody.useGravity = true;
			// The body is thrown forward along its facing at the speed it had.
			rigidbody.velocity = rigidbody.rotation*Vector3.forward * vel_act;
		}
	}
	
	
	void  OnCollisionEnter ( Collision collision  ){
		
		Collider other = collision.collider;
		
		//contra otro tren o un coche
		if(other.tag=="Player" || other.tag=="car"){
			other.SendMessage("descarrilar");
			descarrilar();
		}
		
	}
	
}

/*
 * Drives one car along road pieces by moving two wheel-point children, front and rear, and placing
 * the body between them. Start finds those points, links each to the other, and takes the bumper
 * child used for car-ahead braking. Each FixedUpdate picks a speed from the brake and bumper
 * flags, advances both wheel points, then places and turns the body from their new positions. If
 * either wheel point reports it has left the road, the car switches to rigidbody physics and stops
 * being positioned by hand.
 */
using UnityEngine;

         [System.Serializable]
         [RequireComponent (typeof (Rigidbody))]
public class CarMovement : MonoBehaviour
{  

    /// <summary>
    /// Top speed, in the same units per second that the wheel points advance.
    /// </summary>
    public float maxSpeed = 10.0f;
    /// <summary>
    /// Acceleration per second. Braking also scales with this value.
    /// </summary>
    public float walkingSnappyness = 2.0f;
	
	/// <summary>
	/// Fixed height that the body is held at while it is on the road.
	/// </summary>
	float y_pos=0.5439224f;
	
	
	/// <summary>
	/// 0 while the car follows the road, 1 after descarrilar has put it under physics.
	/// </summary>
	[HideInInspector] public int descarrilado=0;
	[HideInInspector] public float tiempo_descarrilado=0;
	
	/// <summary>
	/// Current speed. It goes up or down by a step each physics tick and is clamped to the range 0
	/// to maxSpeed.
	/// </summary>
	[HideInInspector] public float vel_act=0;
	
	
	int sentido;
	
	CarWheelsMove train_del;
	CarWheelsMove train_tras;

	Transform shadow;
	
	public Material[] pinturas;
	
	
	//To avoid collision with cars!
	Parachoques parachoq;
	
	void Start () {
		
		//Start materials
		int _rand = (int)Mathf.Round(Random.Range(0,pinturas.Length));
		renderer.material = pinturas[_rand];
		
		
		shadow = this.transform.FindChild("contact_shadow");
		
		parachoq = transform.Find("parachoques").GetComponent<Parachoques>();
		
		Transform obj = transform.Find("TrainPointDel");
		train_del = obj.GetComponent<CarWheelsMove>();
		
		Transform obj2 = transform.Find("TrainPointTras");
		train_tras = obj2.GetComponent<CarWheelsMove>();
		
		// Each wheel point needs the other one so it can tell the car's heading when it enters a
		// new road piece.
		train_del.setOtherWheels(train_tras);
		train_tras.setOtherWheels(train_del);
		vel_act=0;
		sentido = 1;
		
		
		descarrilado=0;
	}
	
	void FixedUpdate ()    
	{
		
		if (descarrilado==0){
		
			// Speed step for this tick. For example, with walkingSnappyness 2 and a 0.02 s step,
			// ss is 0.04, so speed rises by 0.04 per tick.
			float ss = walkingSnappyness*Time.deltaTime;
			
			
			
			//rueda delantera
			if (train_del.frenando || parachoq.chocando){
				//Frenar
				if(parachoq.chocando){
					// Bumper braking is fixed at 11 × ss, so with ss 0.04 the speed drops by 0.44
					// per tick.
					vel_act -= 5.5f*ss*2;
				}
				else{
					// Rail braking strength comes from the road piece through frenado_velocidad.
					vel_act -= 5.5f*ss*train_del.frenado_velocidad;
				}
				
				if (vel_act<=0){ 
					vel_act=0;
				}
			}
			else{
				//Acelerar
				vel_act += ss;
				if (vel_act>maxSpeed) vel_act=maxSpeed;
			}
			
			
			// Both points advance by the same speed so that the gap between them stays the same.
			train_del.moveNextPoint(vel_act);
			
			//rueda trasera
			train_tras.moveNextPoint(vel_act);
			
			
			// If a derail is detected, the last positions are not saved and the body is left where
			// the previous tick placed it.
			if(train_del.descarrilar || train_tras.descarrilar){
				descarrilar();
			}
			else{
				train_del.lastx = train_del.nextx;
				train_del.lastz = train_del.nextz;
				train_tras.lastx = train_tras.nextx;
				train_tras.lastz = train_tras.nextz;
				
				// The body sits at the midpoint of the two wheel points, at the fixed height
				// y_pos.
				Vector3 pos = transform.position;
				pos.x = (train_del.nextx+train_tras.nextx)/2;
				transform.position = pos;
				pos = transform.position;
				pos.y = y_pos;
				transform.position = pos;
				pos = transform.position;
				pos.z = (train_del.nextz+train_tras.nextz)/2;
				transform.position = pos;
				
				// Heading of the line from the rear point to the front point, in the x-z plane, in
				// radians.
				float angx = Mathf.Atan2(train_del.nextz - train_tras.nextz , train_del.nextx - train_tras.nextx);	
				// Quaternion products apply right to left, so the fixed 1.5π turn about x is
				// applied first and the heading turn about y second.
				transform.rotation = Quaternion.AxisAngle(Vector3.up,-angx+1.5707964f) * Quaternion.AxisAngle(Vector3.right,1.5f*Mathf.PI);
				
			}
		
		}
		else{
			// Hides the contact shadow again on every tick for as long as the car is off the road.
			shadow.active=false;
		
		}
		
	}
	
	
	public void stopCar(){
		vel_act=0;
	}
	
	
	/// <summary>
	/// Runs at most once. The car keeps its current speed but now moves along its local down axis
	/// under gravity.
	/// </summary>
	public void descarrilar(){
		if(descarrilado!=1){
			descarrilado = 1;
			rigidbody.useGravity = true;
			rigidbody.velocity = rigidbody.rotation*Vector3.down * vel_act;
		}
	}
	
	
	void  OnCollisionEnter ( Collision collision  ){
		
		Collider other = collision.collider;
		CarMovement car=null;
		
		// A crash with another car derails both of them. The other car's call does nothing if that
		// car is already derailed.
		if(other.tag=="car"){
			car = other.GetComponent<CarMovement>();
			car.descarrilar();
			descarrilar();
		}
		
	}
	
}

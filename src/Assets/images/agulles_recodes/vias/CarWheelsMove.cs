/*
 * Moves one wheel point of a car along the current road piece. Update works out which 5-unit grid
 * cell the point is in and asks ViasIndex for the road there, setting descarrilar when there is
 * none. The road calls setTipoVia, which picks straight or curved motion, finds the direction of
 * travel and the distance already covered, and snaps the point onto the track. CarMovement then
 * calls moveNextPoint each tick to advance nextx and nextz.
 */
using UnityEngine;

[System.Serializable]
public class CarWheelsMove : MonoBehaviour {

	/// <summary>
	/// 0 for the front point and 1 for the rear one. It decides which way the pair vector points in
	/// setTipoVia.
	/// </summary>
	public int tipo_rueda;
	
	/// <summary>
	/// 0 for no track (free movement), 1 for straight, 2 for curve.
	/// </summary>
	int tipo_via;
	
	/// <summary>
	/// Distance covered along the current piece from its starting end in the current direction.
	/// </summary>
	float distance;
	float radius = 7.85f;

	
	float cx;
	float cz;
	float ang;
	
	/// <summary>
	/// Hold the previous position during a move, then the velocity used while tipo_via is 0.
	/// </summary>
	float last_vx;	
	float last_vz;	
	
	
	//para que se descarrile el tipo
	public bool descarrilar;
	public int sentido;
	
	public float nextx;
	public float nextz;
	public float lastx;
	public float lastz;
	
	public bool frenando;
	public float frenado_velocidad = 1;
	
	CarWheelsMove other_wheels;
	
	Vector2 result = new Vector2();
	Vector2 other = new Vector2();
	Vector2 s0 = new Vector2();
	Vector2 s1 = new Vector2();
	
	bool starting = true;
	
	//para los toggeos
	public int color_via;
	
	public bool is_semaf=false;//viene con semaforo
	public bool is_rocks=false;//viene con piedras
	
	Road currentVia=null;
	int currentViaX = -1000000;
	int currentViaZ = -1000000;
	
	public void setOtherWheels(CarWheelsMove other){
		other_wheels=other;
	}
	
	
	void Start () {
		result = new Vector2();
		s0     = new Vector2();
		s1     = new Vector2();
		other  = new Vector2();
		
		starting=true;
		
		
		updatepos();
	}
	
	void Update() 
	{
		
		// Grid cells are 5 units wide. For example, x = 12.6 falls in cell 3.
		int currX = (int)Mathf.Round(transform.position.x/5.0f);
		int currZ = (int)Mathf.Round(transform.position.z/5.0f);
		
		// Asks for the road only when the cell changes, so lookups happen once per crossing and
		// not every frame.
		if(currX!=currentViaX || currZ!=currentViaZ){
		
			Road viaX = ViasIndex.getInstance().checkRoadIndex(currX,currZ,transform.gameObject,currentVia);
			if(viaX!=currentVia){
				currentVia=viaX;
				currentViaX=currX;
				currentViaZ=currZ;
			}
			
			if (currentVia==null){
				descarrilar = true;			
			}
		
		}
	}
	
	public void updatepos () 
	{	
		nextx = transform.position.x;
		nextz = transform.position.z;
		lastx = nextx;
		lastz = nextz;
	}
	
	public void calculateNextPoint ( float vel_act, int sentido ) 
	{
		// Half-length of a straight piece, measured from its centre.
		float vds=10;
		float aux_dist;
		float aux_ang;
		
		if (tipo_via==1){
			aux_dist = distance+vel_act*Time.deltaTime;
			if (ang==0){
				if (sentido!=0){
					// On a straight piece, motion runs from one end toward the other. The lane is
					// offset sideways by about 2.2 units, to opposite sides for the two
					// directions.
					result.x = cx - vds + aux_dist;
					result.y = cz - 2.2f;
				}
				else{
					result.x = cx + vds - aux_dist;
					result.y = cz + 2.2f;
				}
			}
			else if (sentido!=0){
				result.x = cx + 2.2f;
				result.y = cz - vds + aux_dist;
			}
			else{
				result.x = cx - 2.1f;
				result.y = cz + vds - aux_dist;
			}
		}
		else if (tipo_via==2){
			aux_dist = distance+vel_act*Time.deltaTime;
			// Turns arc length into an angle. For example, 7.9 units along a 7.9 radius curve
			// gives 1 radian.
			aux_ang = aux_dist/radius;
			
			if (sentido==1){
				// The reverse direction measures the angle from the other end of the quarter
				// circle.
				aux_ang = Mathf.PI/2-aux_ang;
			}
			
			result.x = cx + radius*Mathf.Cos(  aux_ang - ang-Mathf.PI/2f );
			result.y = cz + radius*Mathf.Sin(  aux_ang - ang-Mathf.PI/2f );
		}
	}
	
	public void moveNextPoint(float vel_act){
		
		// Calls next to advance the wheel points from CarMovement run in FixedUpdate, so that same
		// step length sets this distance.
		float aux_dist = vel_act*Time.deltaTime;
		if(tipo_via==0){
			// With no track, the point keeps moving by the last computed velocity.
			nextx += last_vx*Time.deltaTime;
			nextz += last_vz*Time.deltaTime;
		}
		else{
			last_vx = nextx;
			last_vz = nextz;
			
			calculateNextPoint(vel_act,sentido); 
		
			nextx = result.x;
			nextz = result.y;
			
			distance += aux_dist;
			
			// Velocity is found from the displacement over twice the step. For example, 0.2 units
			// in 0.02 s gives 5 units/s, which is half the true rate.
			last_vx = (nextx-last_vx)/(Time.deltaTime*2);
			last_vz = (nextz-last_vz)/(Time.deltaTime*2);
		}
		
		
	}
	
	public void setFrenadoVelocidad(float vel){
		frenado_velocidad = vel;
	}
	
	
	/// <summary>
	/// Called by road pieces when the point enters them. It sets the track shape, then derives the
	/// direction (sentido) and the distance already covered, so that motion carries on from the
	/// point's current position.
	/// </summary>
	public void setTipoVia (
		int tipo, //rincon, recto
		Vector3 dir, //direccióna que lleva el carro
		float cx0, //posicion del rincon, o del objeto en caso de recto
		float cz0, //posicion del rincon, o del objeto en caso de recto
		float ang0, //inclinacion
		bool freno //si es semaforo o no
		) 
	{
		is_semaf=false;
		is_rocks=false;
		
		frenando=freno;
		if (frenando) frenado_velocidad=1;
		
		cx=cx0;
		cz=cz0;
		ang=ang0;
		tipo_via = tipo;
				
		float x0;
		float z0;
		float x1;
		float z1;
		float ang0x;
		float ang1x;
		float angrx;
		Vector3 dirr;
		Vector3 dirr2;
		float prodx;
		float vdsx = 10;
		
		float dist0x;
		float dist1x;
		
		if (tipo_via==1){
			
			// Treats angles that differ by π as the same straight axis. Values below 0.2 count as
			// 0, which puts the piece along x.
			ang %= Mathf.PI;
            if(ang<0.2f){ ang = 0; }
            if (ang!=0){
                x0 = transform.position.x;
			    z0 = cz-vdsx;
			    x1 = transform.position.x;
			    z1 = cz+vdsx;
            }
            else{
			    x0 = cx-vdsx;
			    z0 = transform.position.z;
			    x1 = cx+vdsx;
			    z1 = transform.position.z;
            }			
			
			dist0x = Vector2.Distance(new Vector2(x0,z0),new Vector2(nextx,nextz));
			dist1x = Vector2.Distance(new Vector2(x1,z1),new Vector2(nextx,nextz));
			
			dirr = new Vector3(x1-x0 , 0.0f , z1-z0);
			// Pair vector from rear to front. Its dot product with the piece's axis shows which
			// end the car is heading toward.
			if (tipo_rueda==0){
				dirr2 = new Vector3(nextx-other_wheels.nextx , 0 , nextz-other_wheels.nextz);
			}
			else{
				dirr2 = new Vector3(other_wheels.nextx-nextx , 0 , other_wheels.nextz-nextz);
			}
			
			prodx = Vector3.Dot(dirr,dirr2);
			
			// Moving toward the x1/z1 end gives sentido 1, and distance is then measured from the
			// x0/z0 end.
			if(prodx>=0){
				sentido=1;
				distance=dist0x;
			}
			else{
				sentido=0;
				distance=dist1x;
			}
			
			
        }
		else if(tipo_via==2){
			
			float temp  = Mathf.Sqrt(Mathf.Pow(cx-transform.position.x,2)+Mathf.Pow(cz-transform.position.z,2));
			// A point more than 10 units from the corner centre uses the outer lane radius.
			if (temp>10){
				radius = 12.35f;
			}			
			else{
				radius=7.9f;
			}	
			
			// The two ends of the quarter circle lie at the angles -ang-π/2 and -ang.
			x0 = cx + radius*Mathf.Cos(-ang-Mathf.PI/2f);
			z0 = cz + radius*Mathf.Sin(-ang-Mathf.PI/2f);
			x1 = cx + radius*Mathf.Cos(-ang);
			z1 = cz + radius*Mathf.Sin(-ang);
			
			ang0x = Mathf.Atan2( z0-cz , x0-cx );
			ang1x = Mathf.Atan2( z1-cz , x1-cx );
			angrx = Mathf.Atan2( nextz-cz , nextx-cx );
			
			
			// Moves the angles past the first end so that all arc differences are positive.
			if(ang1x<ang0x){ ang1x+=2*Mathf.PI; }
			if(angrx<ang0x){ angrx+=2*Mathf.PI; }
			
			ang0x = Mathf.Abs(angrx-ang0x);
			ang1x = Mathf.Abs(angrx-ang1x);
			
				
			dist0x = radius*ang0x;
			dist1x = radius*ang1x;
			
			// The nearer end is taken as the start. This gives sentido 0 when the point is nearer
			// x0/z0, and distance is the arc length from that end.
			if(dist0x<dist1x){
				sentido=0;
				distance=dist0x;
			}
			else{
				sentido=1;
				distance=dist1x;
			}
			
			angrx = distance/radius;
			
			if (sentido==1){ 
				angrx = Mathf.PI/2 - angrx; 
			}
						
			// Snaps the point onto the arc at the derived distance, using the same formula as
			// calculateNextPoint.
			nextx = cx + radius*Mathf.Cos( angrx + -ang-Mathf.PI/2f );
			nextz = cz + radius*Mathf.Sin( angrx - ang-Mathf.PI/2f );
			
			
			
		}
	}
	
	
	/// <summary>
	/// Adds 2π until the value is no longer negative. For example, -1 becomes about 5.283.
	/// </summary>
	public float normalizarAngulo(float ang)
	{
		while(ang<0){
			ang+=2*Mathf.PI;
		}
		return ang;
	}	
	
}

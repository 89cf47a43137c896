/*
 * A 2x2 straight road piece for cars that registers four road cells and sets the track code,
 * braking and colour of each wheel point that enters. It remembers up to two front wheels
 * (tipo_rueda 0), so that setFrenando brakes both cars and getTrain can return one. Once
 * setSemaforo has run, wheels get the semaphore flag and clicking the piece toggles the Semaforo.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Road_01 : Road {
	/// <summary>
	/// Two slots allow two cars on the piece at once; a third front wheel arriving while both are
	/// filled replaces the second slot.
	/// </summary>
	private CarWheelsMove currentTrainWheel1 =  null;
	private CarWheelsMove currentTrainWheel2 =  null;
	
	public bool frenando;
	public float velocidadFrenado= 1.0f;
	public int color;
	private Semaforo semaf;
	private bool is_semaforo;

	public override void Start ()
	{
		currentTrainWheel1 = null;
		currentTrainWheel2 = null;
		// Subtracting 2.5 before dividing by 5 maps the piece to the lower-left cell of its block,
		// so 12.5 gives cell 2 and also fills cell 3.
		int x = (int)Mathf.Round (((transform.position.x - 2.5f) / 5));
		int z = (int)Mathf.Round (((transform.position.z - 2.5f) / 5));
		ViasIndex.getInstance ().addRoadIndex (x, z, this);
		ViasIndex.getInstance ().addRoadIndex ((x + 1), z, this);
		ViasIndex.getInstance ().addRoadIndex ((x + 1), (z + 1), this);
		ViasIndex.getInstance ().addRoadIndex (x, (z + 1), this);
	}
	
	public override void setSemaforo (Semaforo s)
	{
		semaf = s;
		is_semaforo = true;
	}
	
	
	
	public override void Update (){
	}
	
	public override void OnTriggerEnterNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			CarWheelsMove wm;
			wm = other.GetComponent<CarWheelsMove> ();
			wm.setTipoVia (1, transform.rotation * Vector3.right, transform.position.x, transform.position.z, transform.rotation.ToEulerAngles ().y, frenando);
			wm.setFrenadoVelocidad (velocidadFrenado);
			wm.color_via = color;
			if (is_semaforo) {
				wm.is_semaf = true;
			}
			if ((wm.tipo_rueda == 0)) {
				// Slot 1 is filled when it is empty, and slot 2 otherwise.
				if (currentTrainWheel1) {
					currentTrainWheel2 = wm;
				} else {
					currentTrainWheel1 = wm;
				}
			}
		}
	}
	
	public override void OnTriggerExitNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			CarWheelsMove wm;
			wm = other.GetComponent<CarWheelsMove> ();
			wm.setTipoVia (0, transform.rotation * Vector3.right, transform.position.x, transform.position.z, transform.rotation.ToEulerAngles ().y, frenando);
			wm.color_via = 0;
			if ((wm.tipo_rueda == 0)) {
				// Only the slot that holds this exact wheel is cleared, and slot 1 is checked
				// first.
				if (currentTrainWheel1 && currentTrainWheel1 == wm) {
					currentTrainWheel1 = null;
				} else {
					if (currentTrainWheel2 && currentTrainWheel2 == wm) {
						currentTrainWheel2 = null;
					}
				}
			}
		}
	}

	public override void OnMouseUp ()
	{
		if (semaf != null) {
			semaf.changeSemaforo ();
		}
	}

	public override void setFrenando (bool fr)
	{
		this.frenando = fr;
		if (currentTrainWheel1 != null) {
			currentTrainWheel1.frenando = fr;
			currentTrainWheel1.setFrenadoVelocidad (velocidadFrenado);
		}
		if (currentTrainWheel2 != null) {
			currentTrainWheel2.frenando = fr;
			currentTrainWheel2.setFrenadoVelocidad (velocidadFrenado);
		}
	}

	public override CarMovement getTrain ()
	{
		// Slot 1's car is preferred, and the car is read from the wheel's parent object.
		if (currentTrainWheel1 != null) {
			return currentTrainWheel1.transform.parent.GetComponent<CarMovement>();
		} else if (currentTrainWheel2 != null) {
			return currentTrainWheel2.transform.parent.GetComponent<CarMovement>();
		}
		return null;
	}
}

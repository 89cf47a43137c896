/*
 * Straight 1x1 rail piece that registers its grid cell and sets the track code, braking and colour
 * of each wheel point that enters. It remembers the front wheel (tipo_rueda 0) currently on it so
 * that setFrenando and getTrain can reach that train. Once setSemaforo has supplied a Semaforo,
 * clicking the piece toggles it.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Railway_1x1 : Railway {
	/// <summary>
	/// Only wheels with tipo_rueda 0 are stored here, and any such wheel leaving clears the field,
	/// whichever wheel it was.
	/// </summary>
	private TrainWheelsMove currentTrainWheel =  null;
	
	public GameObject bola;
	public bool frenando;
	public float velocidadFrenado= 1.0f;
	public int color;
	private Semaforo semaf;
	private bool is_semaforo;

	
	public override void Start (){
		currentTrainWheel = null;
		int x = (int)Mathf.Round (transform.position.x / 5);
		int z = (int)Mathf.Round (transform.position.z / 5);
		ViasIndex.getInstance ().addViaIndex (x, z, this);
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
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (1, transform.rotation * Vector3.right, transform.position.x, transform.position.z, transform.rotation.ToEulerAngles ().y, frenando);
			wm.setFrenadoVelocidad (velocidadFrenado);
			wm.color_via = color;
			if (is_semaforo) {
				wm.is_semaf = true;
				// The rocks flag is set only when a semaphore is attached and the parent object is
				// named exactly Railway_rocks.
				if (transform.parent.name == "Railway_rocks") {
					wm.is_rocks = true;
				}
			}
			if ((wm.tipo_rueda == 0)) {
				currentTrainWheel = wm;
			}
		}
	}
	
	public override void OnTriggerExitNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (0, transform.rotation * Vector3.right, transform.position.x, transform.position.z, transform.rotation.ToEulerAngles ().y, frenando);
			wm.color_via = 0;
			if ((wm.tipo_rueda == 0)) {
				currentTrainWheel = null;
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
		// A change of braking reaches a train already on the piece at once; wheels that arrive
		// later read frenando on entry.
		if (currentTrainWheel != null) {
			currentTrainWheel.frenando = fr;
			currentTrainWheel.setFrenadoVelocidad (velocidadFrenado);
		}
	}

	public override TrainMovement getTrain ()
	{
		if (currentTrainWheel != null) {
			return currentTrainWheel.transform.parent.GetComponent<TrainMovement>();
		}
		return null;
	}
}

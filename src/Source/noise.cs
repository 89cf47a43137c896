/*
 * Jitters an object around a saved base position with Perlin noise. StartNoise(true) turns the
 * effect on for about one second; then Update turns it off and puts the object back at the base.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class NoiseMovement : MonoBehaviour {
	public bool useNoiseInPosition;
	private bool usedNoiseInPositionInLastFrame;
	public float noiseAmplitude= 2.0f;
	public float noiseOscillationSpeed= 1.0f;
	private Perlin noise;
	private Vector3 initPosition;
	private float timeNoise;

	
	public virtual void Start (){
		initPosition = transform.position;
		noise = new Perlin ();
	}
	
	public virtual void Update (){
		timeNoise -= Time.deltaTime;
		// Once the timer has run out this runs every frame, so setting useNoiseInPosition directly
		// instead of through StartNoise is cleared before it takes effect.
		if (!(timeNoise > 0)) {
			StartNoise (false);
		}
		
		// The base is saved on the frame the noise turns on and restored on the frame it turns
		// off.
		if ((useNoiseInPosition && !(usedNoiseInPositionInLastFrame))) {
			initPosition = transform.position;
		} else {
			if ((!(useNoiseInPosition) && usedNoiseInPositionInLastFrame)) {
				transform.position = initPosition;
			}
		}
		usedNoiseInPositionInLastFrame = useNoiseInPosition;
		if (useNoiseInPosition) {
			Vector3 offsetNoise = new Vector3 ();
			// Each axis samples time at its own rate, so the three offsets do not move together.
			float tx = ((Time.time * noiseOscillationSpeed) * 0.1365143f);
			float ty = ((Time.time * noiseOscillationSpeed) * 1.21688f);
			float tz = ((Time.time * noiseOscillationSpeed) * 2.5564f);
			offsetNoise.x = noise.Noise ((tx + transform.position.x), (tx + transform.position.y), (tx + transform.position.z));
			offsetNoise.y = noise.Noise ((ty + transform.position.x), (ty + transform.position.y), (ty + transform.position.z));
			offsetNoise.z = noise.Noise ((tz + transform.position.x), (tz + transform.position.y), (tz + transform.position.z));
			offsetNoise = (offsetNoise * noiseAmplitude);
			transform.position = (initPosition + offsetNoise);
		}
	}
	
	public virtual void StartNoise (bool value){
		useNoiseInPosition = value;
		if (useNoiseInPosition) {
			timeNoise = 1;
		}
	}
}

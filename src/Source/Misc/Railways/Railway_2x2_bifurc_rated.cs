/*
 * A 2x2 switch piece. Start computes the curve centres and angles for each route and registers
 * four cells in ViasIndex, or six for type 3. On entry, each wheel point gets the route that
 * matches the current state. A click goes through changeState, which plays the rail and lever
 * animations, swaps the active mesh and flips state, but only when no animation is playing and
 * hay_tren is zero. setPalanca must be called before changeState or FixedUpdate use the lever.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Railway_2x2_bifurc : Railway {
	public int tipo_bifurcacion= 1;
	
	public GameObject bola;
	private float ang;
	private float cx;
	private float cz;
	private float ang1;
	private float ang2;
	private float cx1;
	private float cz1;
	private float cx2;
	private float cz2;
	private GameObject palanca;
	/// <summary>
	/// MODO_RECTA is never assigned, so it stays 0 while MODO_CURVA is 1, and state starts at 0.
	/// </summary>
	private int MODO_RECTA;
	private int MODO_CURVA;
	private int state;
	/// <summary>
	/// Counts the wheel points currently inside the trigger: each entry adds one and each exit
	/// removes one.
	/// </summary>
	private int hay_tren;
	private bool animacion;
	private HighlightPlane high;

	public Railway_2x2_bifurc ()
	{
		this.MODO_CURVA = 1;
		this.state = this.MODO_RECTA;
	}
	
	public override void Start (){
		ang = transform.rotation.ToEulerAngles ().y;
		high = transform.parent.parent.transform.Find ("hilight_plane").GetComponent<HighlightPlane> ();
		if ((tipo_bifurcacion == 1)) {
			// The angle -ang + π/4 + π puts the centre 7.5 units diagonally from the origin; for
			// ang=0, cx and cz are both the position plus about 5.3.
			cx = transform.position.x - 7.5f * Mathf.Cos (-ang + 0.7853981633974483f + Mathf.PI);
			cz = transform.position.z - 7.5f * Mathf.Sin (-ang + 0.7853981633974483f + Mathf.PI);
		} else {
			if ((tipo_bifurcacion == 2)) {
				cx = transform.position.x - 7.5f * Mathf.Cos (-ang + 0.7853981633974483f - 1.5707963267948966f);
				cz = transform.position.z - 7.5f * Mathf.Sin (-ang + 0.7853981633974483f - 1.5707963267948966f);
			} else {
				if ((tipo_bifurcacion == 3)) {
					// cx and cz are reused here: first as the base for cx2/cz2, then overwritten
					// as the base for cx1/cz1, which is the value they keep after Start.
					cx = transform.position.x + (-4.659f * Mathf.Sin (ang) - 0.154f * Mathf.Cos (ang));
					cz = transform.position.z + (-4.659f * Mathf.Cos (ang) + 0.154f * Mathf.Sin (ang));
					cx2 = cx - 7.5f * Mathf.Cos (-ang + 0.7853981633974483f + 1.5707963267948966f);
					cz2 = cz - 7.5f * Mathf.Sin (-ang + 0.7853981633974483f + 1.5707963267948966f);
					cx = transform.position.x + (0.34132f * Mathf.Sin (ang) - 0.154f * Mathf.Cos (ang));
					cz = transform.position.z + (0.34132f * Mathf.Cos (ang) + 0.154f * Mathf.Sin (ang));
					cx1 = cx - 7.5f * Mathf.Cos (-ang + 0.7853981633974483f + Mathf.PI);
					cz1 = cz - 7.5f * Mathf.Sin (-ang + 0.7853981633974483f + Mathf.PI);
					ang1 = ang;
					ang2 = ang + Mathf.PI;
				}
			}
		}
		if ((tipo_bifurcacion == 3)) {
			transform.Find ("railways_bifurc_a_01").renderer.active = true;
			transform.Find ("railways_bifurc_b_01").renderer.active = false;
			this.state = this.MODO_CURVA;
		} else {
			transform.Find ("railways_bifurc_a_01").renderer.active = false;
			transform.Find ("railways_bifurc_b_01").renderer.active = true;
		}
		// Subtracting 2.5 before dividing maps the piece to the lower-left cell of its block, so
		// x=7.5 gives cell 1 and also fills cell 2.
		int x = (int)Mathf.Round (((transform.position.x - 2.5f) / 5));
		int z = (int)Mathf.Round (((transform.position.z - 2.5f) / 5));
		float nang = (ang / 1.5707963267948966f);
		// The yaw is counted in quarter turns, truncated and then taken modulo 4; ang=π gives 2,
		// which puts type 3's two extra cells at z+2.
		int ni = (int)nang;
		ni = (ni % 4);
		ViasIndex.getInstance ().addViaIndex (x, z, this);
		ViasIndex.getInstance ().addViaIndex ((x + 1), z, this);
		ViasIndex.getInstance ().addViaIndex ((x + 1), (z + 1), this);
		ViasIndex.getInstance ().addViaIndex (x, (z + 1), this);
		if ((tipo_bifurcacion == 3)) {
			if ((ni == 0)) {
				ViasIndex.getInstance ().addViaIndex (x, (z - 1), this);
				ViasIndex.getInstance ().addViaIndex ((x + 1), (z - 1), this);
			} else {
				if ((ni == 1)) {
					ViasIndex.getInstance ().addViaIndex ((x - 1), z, this);
					ViasIndex.getInstance ().addViaIndex ((x - 1), (z + 1), this);
				} else {
					if ((ni == 2)) {
						ViasIndex.getInstance ().addViaIndex (x, (z + 2), this);
						ViasIndex.getInstance ().addViaIndex ((x + 1), (z + 2), this);
					} else {
						if ((ni == 3)) {
							ViasIndex.getInstance ().addViaIndex ((x + 2), z, this);
							ViasIndex.getInstance ().addViaIndex ((x + 2), (z + 1), this);
						}
					}
				}
			}
		}
	}
	
	public override void OnTriggerEnterNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			hay_tren++;
			animacion = true;
			high.setDisabled ();
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			if ((tipo_bifurcacion == 3)) {
				// Type 3's two states choose between the two curve centres from Start, sending
				// code 2 or code 6.
				if ((this.state == this.MODO_CURVA)) {
					wm.setTipoVia (2, transform.rotation * Vector3.right, cx1, cz1, ang1, false);
				} else {
					wm.setTipoVia (6, transform.rotation * Vector3.right, cx2, cz2, ang2, false);
				}
			} else {
				if ((this.state == this.MODO_CURVA)) {
					int tipo = 2;
					if ((tipo_bifurcacion == 2)) {
						tipo = 6;
					}
					wm.setTipoVia (tipo, transform.rotation * Vector3.right, cx, cz, ang, false);
				} else {
					// The straight route's point is offset from the curve centre by 5 units at the
					// yaw, reversed for type 2, plus 7.85 units along (sin ang, cos ang).
					float x = 0;
					float y = 0;
					if ((tipo_bifurcacion == 1)) {
						x = cx - Mathf.Cos (-ang) * 5 - 7.85f * Mathf.Sin (ang);
						y = cz - Mathf.Sin (-ang) * 5 - 7.85f * Mathf.Cos (ang);
					} else {
						x = cx - Mathf.Cos (Mathf.PI - ang) * 5 - 7.85f * Mathf.Sin (ang);
						y = cz - Mathf.Sin (Mathf.PI - ang) * 5 - 7.85f * Mathf.Cos (ang);
					}
					wm.setTipoVia (4, transform.rotation * Vector3.right, x, y, ang, false);
				}
			}
		}
	}
	
	public override void OnTriggerExitNew (GameObject other){
		if ((other.tag == "trainpoint")) {
			hay_tren--;
			TrainWheelsMove wm;
			wm = other.GetComponent<TrainWheelsMove> ();
			wm.setTipoVia (0, transform.rotation * Vector3.right, cx, cz, ang, false);
		}
	}
	
	public override void FixedUpdate (){
		// Re-enables the highlight once the rail and lever animations have stopped and no wheel
		// point is inside.
		if ((animacion && !(((transform.parent.animation.isPlaying) || (palanca.animation.isPlaying) || (hay_tren > 0))))) {
			high.setEnabled ();
			animacion = false;
		}
	}

	public override void OnMouseUp ()
	{
		changeState ();
	}

	public override void changeState ()
	{
		// A click made while anything animates or a train is on the piece only shows an error;
		// state and the click counter stay unchanged.
		if (((transform.parent.animation.isPlaying) || (palanca.animation.isPlaying) || (hay_tren > 0))) {
			high.setError ();
		} else {
			WorldUpdater.num_clicks += 1;
			high.setClick ();
			animacion = true;
			// estado is the state being left plus one, which picks the clips: type 1 leaving
			// straight plays 1direccio1 and lever_01.
			int estado = 0;
			if ((this.state == this.MODO_RECTA)) {
				estado = 1;
			} else {
				estado = 2;
			}
			if ((tipo_bifurcacion == 3)) {
				if ((this.state == this.MODO_CURVA)) {
					transform.parent.animation.Play ("izq_der");
				} else {
					transform.parent.animation.Play ("der_izq");
				}
			} else {
				transform.parent.animation.Play ((tipo_bifurcacion + "direccio" + estado));
			}
			palanca.animation.Play (("lever_0" + estado));
			if ((this.state == this.MODO_RECTA)) {
				this.state = this.MODO_CURVA;
				transform.Find ("railways_bifurc_a_01").renderer.active = true;
				transform.Find ("railways_bifurc_b_01").renderer.active = false;
			} else {
				this.state = this.MODO_RECTA;
				transform.Find ("railways_bifurc_a_01").renderer.active = false;
				transform.Find ("railways_bifurc_b_01").renderer.active = true;
			}
		}
	}
	
	public override void setPalanca (GameObject pal)
	{
		palanca = pal;
	}
}

/*
 * Runs a station that holds queues of coloured passengers beside its tracks. Start finds the child
 * track pieces and the highlight plane, then lines up one row of passengers per colour. When a
 * locomotive enters the trigger, the station tracks are set to braking. While that locomotive
 * stands still, one passenger of its colour is picked up every 2 seconds and added to the global
 * WorldUpdater count. Clicking the station releases the brakes.
 */
using System;
using UnityEngine;

[Serializable]
public class TrainstationPickup : MonoBehaviour
{
    public GameObject[] PassengerPrefabs;
    public int[] num_passengers;
    /// <summary>
    /// Up to three child transforms tagged "via", filled in Start.
    /// </summary>
    private Transform[] vias;
    private TrainMovement train;
    private HighlightPlane high;
    /// <summary>
    /// Indexed [colour, place in queue]; the second size is the largest entry of num_passengers.
    /// </summary>
    private GameObject[,] passenger_queue;
    /// <summary>
    /// Passengers already picked up, per colour index 0–3.
    /// </summary>
    private int[] num_passengers_earned = new int[4];
    private float time_last_passenger;
    public AudioClip passenger_clip;
    public AudioClip bipbip_clip;

    public virtual void Start()
    {
        vias = new Transform[3];
        int viaCount = 0;
        time_last_passenger = Time.time;
        foreach (Transform child in transform)
        {
            if (child.tag == "via")
            {
                vias[viaCount] = child;
                viaCount = viaCount + 1;
            }
            else if (child.name == "hilight_plane")
            {
                high = child.GetComponent<HighlightPlane>();
                high.setDisabled();
            }
        }
        // Clears any signal and braking on every station track at start.
        foreach (Transform via in vias)
        {
            Railway_1x1 railway_1x = via.GetComponent<Railway_1x1>();
            railway_1x.setSemaforo(null);
            railway_1x.setFrenando(false);
        }
        train = null;
        int color = 0;
        int position = 0;
        passenger_queue = new GameObject[4, Mathf.Max(num_passengers)];
        for (color = 0; color < num_passengers.Length; color++)
        {
            for (position = 0; position < num_passengers[color]; position++)
            {
                GameObject gameObject = (GameObject) Instantiate(PassengerPrefabs[color], new Vector3(0f, 0f, 0f), Quaternion.Euler(-90, transform.rotation.eulerAngles.y, 0f));
                // Passengers step 1.5 units back per place from 4 ahead (place 2 gives 1); rows
                // sit sideways at -3, -1, 1 and 3 for colours 0–3.
                float offsetForward = (0 - position) * 1.5f + 4f;
                float offsetSide = color * 2 - 3;
                // The offsets are rotated by the station's yaw, converted from degrees to radians.
                gameObject.transform.position = new Vector3(transform.position.x + offsetSide * Mathf.Cos(0.01745329f * transform.rotation.eulerAngles.y) + offsetForward * Mathf.Sin(0.01745329f * transform.rotation.eulerAngles.y), 1.602107f, transform.position.z + offsetForward * Mathf.Cos(0.01745329f * transform.rotation.eulerAngles.y) + offsetSide * Mathf.Sin(0.01745329f * transform.rotation.eulerAngles.y));
                passenger_queue[color, position] = gameObject;
            }
        }
    }

    public virtual void Update()
    {
        int index = 0;
        // Picks up only when a locomotive is present and stopped, its colour still has passengers
        // left, and more than 2 seconds have passed since the last pickup.
        if (train == null || train.vel_act != 0f || num_passengers_earned[train.color - 1] >= num_passengers[train.color - 1] || Time.time - time_last_passenger <= 2f)
        {
            return;
        }
        AudioSource.PlayClipAtPoint(passenger_clip, transform.position);
        // train.color is 1-based, so colour 2 uses index 1; the front passenger not yet taken is
        // hidden.
        passenger_queue[train.color - 1, num_passengers_earned[train.color - 1]].SetActiveRecursively(false);
        num_passengers_earned[train.color - 1] = num_passengers_earned[train.color - 1] + 1;
        // Moves each passenger still waiting by -1.5 on y over one second.
        for (index = num_passengers_earned[train.color - 1]; index < num_passengers[train.color - 1]; index++)
        {
            iTween.MoveBy(passenger_queue[train.color - 1, index], new Vector3(0f, -1.5f, 0f), 1f);
        }
        WorldUpdater.passengers_earned[train.color - 1] = WorldUpdater.passengers_earned[train.color - 1] + 1;
        time_last_passenger = Time.time;
        // The last passenger of that colour triggers the sound and the blinking highlight.
        if (num_passengers[train.color - 1] - num_passengers_earned[train.color - 1] == 0)
        {
            AudioSource.PlayClipAtPoint(bipbip_clip, transform.position);
            high.blink();
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            TrainMovement movement = other.GetComponent<TrainMovement>();
            // Only a non-wagon becomes the tracked train, but any Player collider, wagon or not,
            // toggles the highlight.
            if (!movement.is_wagon)
            {
                train = movement;
                setFrenando(true);
            }
            high.setEnabled();
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            TrainMovement movement = other.GetComponent<TrainMovement>();
            if (!movement.is_wagon)
            {
                train = null;
                setFrenando(false);
            }
            high.setDisabled();
        }
    }

    public virtual void OnMouseUp()
    {
        // A click counts and releases the brakes only while a locomotive is in the station;
        // otherwise the highlight shows an error.
        if (train != null)
        {
            WorldUpdater.num_clicks = WorldUpdater.num_clicks + 1;
            setFrenando(false);
            high.setClick();
        }
        else
        {
            high.setError();
        }
    }

    public virtual void setFrenando(bool fr)
    {
        foreach (Transform via in vias)
        {
            Railway_1x1 railway_1x = via.GetComponent<Railway_1x1>();
            railway_1x.setFrenando(fr);
        }
    }
}

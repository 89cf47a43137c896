// Stand-in for the iTween plugin (not its code): MoveTo and MoveBy really move the object over the frames.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to;
    float delay, duration, elapsed;
    bool orient;
    string oncomplete;

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.from = target.transform.position;
        t.to = new Vector3(Value(args, "x", t.from.x), Value(args, "y", t.from.y), Value(args, "z", t.from.z));
        // A "time" key is ignored here, though iTween takes it; without "speed", the move lasts as
        // many seconds as its distance.
        t.duration = Vector3.Distance(t.from, t.to) / Value(args, "speed", 1);
        t.delay = Value(args, "delay", 0);
        t.orient = args.ContainsKey("orienttopath") && (bool)args["orienttopath"];
        t.oncomplete = args["oncomplete"] as string;
    }

    // The amount is in the object's own axes, as iTween's default.
    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        var t = target.AddComponent<iTween>();
        t.from = target.transform.position;
        t.to = t.from + target.transform.rotation * amount;
        t.duration = time;
    }

    static float Value(Hashtable args, string key, float otherwise)
    {
        return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : otherwise;
    }

    void Update()
    {
        if ((elapsed += Time.deltaTime) < delay) return;
        float f = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
        Vector3 last = transform.position;
        // The move is always linear here; iTween eases with easeOutExpo unless an easetype is
        // given.
        transform.position = from + (to - from) * f;
        Vector3 step = transform.position - last;
        if (orient && step.magnitude > 0) transform.rotation = Quaternion.AxisAngle(Vector3.up, Mathf.Atan2(step.x, step.z));
        if (f < 1) return;
        Destroy(this);
        if (oncomplete != null) SendMessage(oncomplete);
    }
}

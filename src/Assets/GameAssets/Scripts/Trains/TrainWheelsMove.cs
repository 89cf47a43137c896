/*
 * Moves one wheel set of a train along the track piece it is on, which is either a straight or a
 * quarter-circle arc. setTipoVia is called when the wheels enter a piece: it stores the piece
 * centre and angle, uses the partner wheel set to decide which end the train entered from, and
 * sets the distance already covered. Each frame, moveNextPoint advances that distance and
 * calculateNextPoint turns it into the next x/z point. Update looks up the piece under the wheels
 * on a 5-unit grid and sets descarrilar when there is none; while the track type is 0, the point
 * keeps drifting at the last velocity.
 */
using System;
using UnityEngine;

[Serializable]
public class TrainWheelsMove : MonoBehaviour
{
    public int tipo_rueda;
    /// <summary>
    /// Piece shape code: 1 and 4 are straights with half lengths 2.5 and 5, 2 and 6 are arcs a
    /// quarter turn apart, and 0 means no piece; setTipoVia turns 3 into 1.
    /// </summary>
    private int tipo_via;
    /// <summary>
    /// Length already covered from the entry end of the current piece; setTipoVia sets it and
    /// moveNextPoint adds vel*deltaTime to it each frame.
    /// </summary>
    private float distance;
    private float radius = 7.85f;
    private float cx;
    private float cz;
    private float ang;
    /// <summary>
    /// Holds the previous point during moveNextPoint, then the velocity used to keep moving while
    /// tipo_via is 0.
    /// </summary>
    private float last_vx;
    private float last_vz;
    public bool descarrilar;
    /// <summary>
    /// Direction on the current piece as chosen by setTipoVia; on straights 1 runs from the
    /// low-coordinate end, on arcs 0 runs from the start angle.
    /// </summary>
    public int sentido;
    public float nextx;
    public float nextz;
    public float lastx;
    public float lastz;
    public bool frenando;
    public float frenado_velocidad = 1f;
    private TrainWheelsMove other_wheels;
    private Vector2 result;
    private Vector2 other;
    private Vector2 s0;
    private Vector2 s1;
    private bool starting = true;
    public int color_via;
    public bool is_semaf;
    public bool is_rocks;
    private Railway currentVia;
    /// <summary>
    /// Sentinel cell so that the first Update always queries the track index.
    /// </summary>
    private int currentViaX = -1000000;
    private int currentViaZ = -1000000;

    public virtual void setOtherWheels(TrainWheelsMove other)
    {
        other_wheels = other;
    }

    public virtual void Start()
    {
        result = new Vector2();
        s0 = new Vector2();
        s1 = new Vector2();
        other = new Vector2();
        starting = true;
        updatepos();
    }

    public virtual void Update()
    {
        // Track cells are 5 units wide, so x=12.4 rounds to cell 2.
        int viaX = (int) Mathf.Round(transform.position.x / 5f);
        int viaZ = (int) Mathf.Round(transform.position.z / 5f);
        if (viaX != currentViaX || viaZ != currentViaZ)
        {
            // The stored cell changes only when a different piece comes back, so staying on the
            // same piece does not update currentViaX/currentViaZ.
            Railway railway = ViasIndex.getInstance().checkViaIndex(viaX, viaZ, transform.gameObject, currentVia);
            if (railway != currentVia)
            {
                currentVia = railway;
                currentViaX = viaX;
                currentViaZ = viaZ;
            }
            // Finding no piece under the wheels marks them derailed; nothing in this class clears
            // the flag.
            if (currentVia == null)
            {
                descarrilar = true;
            }
        }
    }

    public virtual void updatepos()
    {
        nextx = transform.position.x;
        nextz = transform.position.z;
        lastx = nextx;
        lastz = nextz;
    }

    public virtual void calculateNextPoint(float vel_act, int sentido)
    {
        // Only computes result from distance plus this frame's step; distance itself is advanced
        // by moveNextPoint.
        float travelled = 0f;
        float halfLength = 2.5f;
        float angle = 0f;
        if (tipo_via == 1 || tipo_via == 4)
        {
            if (tipo_via == 4)
            {
                halfLength = 5f;
            }
            // Example: cx=10, half length 2.5, distance 1, speed 2, deltaTime 0.5 gives travelled
            // 2; with sentido 1, x = 10-2.5+2 = 9.5.
            travelled = distance + vel_act * Time.deltaTime;
            // An ang of exactly 0 lays the straight along x; setTipoVia snaps small angles to 0 so
            // this test holds.
            if (ang == 0f)
            {
                if (sentido != 0)
                {
                    result.x = cx - halfLength + travelled;
                    result.y = cz;
                }
                else
                {
                    result.x = cx + halfLength - travelled;
                    result.y = cz;
                }
            }
            else if (sentido != 0)
            {
                result.x = cx;
                result.y = cz - halfLength + travelled;
            }
            else
            {
                result.x = cx;
                result.y = cz + halfLength - travelled;
            }
        }
        else if (tipo_via == 2)
        {
            travelled = distance + vel_act * Time.deltaTime;
            // Converts arc length to radians on the radius-7.85 circle; the arc spans π/2 from
            // angle π-ang.
            angle = travelled / radius;
            if (sentido == 1)
            {
                // Mirrors the angle so the wheel covers the quarter arc from the other end.
                angle = 1.57079637f - angle;
            }
            result.x = cx + radius * Mathf.Cos(angle + Mathf.PI - ang);
            result.y = cz + radius * Mathf.Sin(angle + Mathf.PI - ang);
        }
        else if (tipo_via == 6)
        {
            travelled = distance + vel_act * Time.deltaTime;
            angle = travelled / radius;
            if (sentido == 1)
            {
                angle = 1.57079637f - angle;
            }
            // Same quarter arc as type 2, rotated a further π/2 about the centre.
            result.x = cx + radius * Mathf.Cos(angle + Mathf.PI - ang + 1.57079637f);
            result.y = cz + radius * Mathf.Sin(angle + Mathf.PI - ang + 1.57079637f);
        }
    }

    public virtual void moveNextPoint(float vel_act)
    {
        float step = vel_act * Time.deltaTime;
        if (tipo_via == 0)
        {
            // Off track, the point extrapolates along the last stored velocity.
            nextx += last_vx * Time.deltaTime;
            nextz += last_vz * Time.deltaTime;
        }
        else
        {
            // Keeps the previous point so the velocity can be derived after moving.
            last_vx = nextx;
            last_vz = nextz;
            if (tipo_rueda == 0)
            {
                calculateNextPoint(vel_act, sentido);
            }
            else
            {
                calculateNextPoint(vel_act, sentido);
            }
            nextx = result.x;
            nextz = result.y;
            distance += step;
            // Divides by 2·deltaTime, so the stored velocity is half the displacement rate: 0.2
            // units in 0.02 s gives 5, not 10.
            last_vx = (nextx - last_vx) / (Time.deltaTime * 2f);
            last_vz = (nextz - last_vz) / (Time.deltaTime * 2f);
        }
    }

    public virtual void setFrenadoVelocidad(float vel)
    {
        frenado_velocidad = vel;
    }

    public virtual void setTipoVia(int tipo, Vector3 dir, float cx0, float cz0, float ang0, bool freno)
    {
        is_semaf = false;
        is_rocks = false;
        // Entering a braking piece resets frenado_velocidad to full.
        frenando = freno;
        if (frenando)
        {
            frenado_velocidad = 1f;
        }
        cx = cx0;
        cz = cz0;
        // Type 3 keeps the previous angle and is then handled as a plain straight.
        if (tipo != 3)
        {
            ang = ang0;
        }
        else
        {
            ang0 = ang;
            tipo = 1;
        }
        tipo_via = tipo;
        float startX = 0f;
        float startZ = 0f;
        float endX = 0f;
        float endZ = 0f;
        float distStart = 0f;
        float distEnd = 0f;
        Vector3 trackDir;
        trackDir = new Vector3();
        Vector3 wheelsDir;
        wheelsDir = new Vector3();
        float dot = 0f;
        float halfLength = 2.5f;
        float angStart = 0f;
        float angEnd = 0f;
        float angWheel = 0f;
        if (tipo_via == 1 || tipo_via == 3 || tipo_via == 4)
        {
            // Folds the angle into [0, π) for positive input; anything below 0.2, including
            // negative remainders, counts as along x.
            ang %= Mathf.PI;
            if (!(ang >= 0.2f))
            {
                ang = 0f;
            }
            if (tipo_via == 4)
            {
                halfLength = 5f;
            }
            else if (tipo_via == 3)
            {
                tipo_via = 1;
            }
            // A non-zero angle means the straight runs along z; the start end is always the one
            // with the lower coordinate.
            if (!(ang <= 0f))
            {
                startX = cx;
                startZ = cz - halfLength;
                endX = cx;
                endZ = cz + halfLength;
            }
            else
            {
                startX = cx - halfLength;
                startZ = cz;
                endX = cx + halfLength;
                endZ = cz;
            }
            distStart = Vector2.Distance(new Vector2(startX, startZ), new Vector2(nextx, nextz));
            distEnd = Vector2.Distance(new Vector2(endX, endZ), new Vector2(nextx, nextz));
            trackDir = new Vector3(endX - startX, 0, endZ - startZ);
            // Both wheel types build a vector that points from the rear wheel set to the front
            // one, which gives the train's heading.
            if (tipo_rueda == 0)
            {
                wheelsDir = new Vector3(nextx - other_wheels.nextx, 0, nextz - other_wheels.nextz);
            }
            else
            {
                wheelsDir = new Vector3(other_wheels.nextx - nextx, 0, other_wheels.nextz - nextz);
            }
            dot = Vector3.Dot(trackDir, wheelsDir);
            // A heading that points along start→end means the train entered at the start: sentido
            // 1 and distance measured from the start.
            if (!(dot < 0))
            {
                sentido = 1;
                distance = distStart;
            }
            else
            {
                sentido = 0;
                distance = distEnd;
            }
        }
        else if (tipo_via == 2)
        {
            // Arc endpoints lie at angles π-ang and 3π/2-ang around the centre.
            startX = cx + radius * Mathf.Cos(Mathf.PI - ang);
            startZ = cz + radius * Mathf.Sin(Mathf.PI - ang);
            endX = cx + radius * Mathf.Cos(4.71238899f - ang);
            endZ = cz + radius * Mathf.Sin(4.71238899f - ang);
            angStart = Mathf.Atan2(startZ - cz, startX - cx);
            angEnd = Mathf.Atan2(endZ - cz, endX - cx);
            angWheel = Mathf.Atan2(nextz - cz, nextx - cx);
            // Atan2 gives values in (-π, π]; adding 2π to values below the start makes all angles
            // increase counter-clockwise from the start.
            if (!(angEnd >= angStart))
            {
                angEnd += 6.28318548f;
            }
            if (!(angWheel >= angStart))
            {
                angWheel += 6.28318548f;
            }
            angStart = Mathf.Abs(angWheel - angStart);
            angEnd = Mathf.Abs(angWheel - angEnd);
            distStart = radius * angStart;
            distEnd = radius * angEnd;
            // Picks the nearer end. Example: the wheel is 0.2 rad past the start, so distStart ≈
            // 1.57 and distEnd ≈ 10.76, which gives sentido 0 with distance 1.57.
            if (!(distStart >= distEnd))
            {
                sentido = 0;
                distance = distStart;
            }
            else
            {
                sentido = 1;
                distance = distEnd;
            }
            // Snaps the wheel onto the arc at the same position, using the formula
            // calculateNextPoint uses.
            angWheel = distance / radius;
            if (sentido == 1)
            {
                angWheel = 1.57079637f - angWheel;
            }
            nextx = cx + radius * Mathf.Cos(angWheel + Mathf.PI - ang);
            nextz = cz + radius * Mathf.Sin(angWheel + Mathf.PI - ang);
        }
        else if (tipo_via == 6)
        {
            // Same construction as type 2 with every angle shifted by π/2.
            startX = cx + radius * Mathf.Cos(Mathf.PI - ang + 1.57079637f);
            startZ = cz + radius * Mathf.Sin(Mathf.PI - ang + 1.57079637f);
            endX = cx + radius * Mathf.Cos(4.71238899f - ang + 1.57079637f);
            endZ = cz + radius * Mathf.Sin(4.71238899f - ang + 1.57079637f);
            angStart = Mathf.Atan2(startZ - cz, startX - cx);
            angEnd = Mathf.Atan2(endZ - cz, endX - cx);
            angWheel = Mathf.Atan2(nextz - cz, nextx - cx);
            if (!(angEnd >= angStart))
            {
                angEnd += 6.28318548f;
            }
            if (!(angWheel >= angStart))
            {
                angWheel += 6.28318548f;
            }
            angStart = Mathf.Abs(angWheel - angStart);
            angEnd = Mathf.Abs(angWheel - angEnd);
            distStart = radius * angStart;
            distEnd = radius * angEnd;
            if (!(distStart >= distEnd))
            {
                sentido = 0;
                distance = distStart;
            }
            else
            {
                sentido = 1;
                distance = distEnd;
            }
            angWheel = distance / radius;
            if (sentido == 1)
            {
                angWheel = 1.57079637f - angWheel;
            }
            nextx = cx + radius * Mathf.Cos(angWheel + Mathf.PI - ang + 1.57079637f);
            nextz = cz + radius * Mathf.Sin(angWheel + Mathf.PI - ang + 1.57079637f);
        }
    }

    public virtual float normalizarAngulo(float ang)
    {
        // Adds 2π until the angle is non-negative; values of 2π or more are left as they are.
        while (ang < 0f)
        {
            ang += 6.28318548f;
        }
        return ang;
    }
}

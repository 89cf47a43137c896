/*
 * Maps grid cells to the railway and road pieces registered there. Given a wheel's cell and its
 * current piece, checkViaIndex and checkRoadIndex find the piece for that cell. When the piece has
 * changed, they call OnTriggerExitNew on the old piece and then OnTriggerEnterNew on the new one,
 * and return the new piece for the caller to keep as current. The single instance is created on
 * the first call to getInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The index of the level's track pieces by 5-unit cell. It lives in the level's scene, so a level loaded anew starts empty.
[Serializable]
public class ViasIndex : MonoBehaviour
{
    private static ViasIndex instance;
    private Dictionary<string, List<Railway>> vias = new Dictionary<string, List<Railway>>();
    private Dictionary<string, List<Road>> roads = new Dictionary<string, List<Road>>();

    public static ViasIndex getInstance()
    {
        // A destroyed instance compares equal to null under Unity's object equality, so a new one
        // is made then.
        if (instance == null)
        {
            instance = new GameObject("ViasIndex").AddComponent<ViasIndex>();
        }
        return instance;
    }

    private static void addIndex<T>(Dictionary<string, List<T>> index, int x, int z, T piece)
    {
        // Cell (3,-2) gives the key "3,-2". The comma keeps pairs such as (1,23) and (12,3) apart.
        // Adding the same piece twice stores it twice.
        string key = x + "," + z;
        if (!index.ContainsKey(key))
        {
            index[key] = new List<T>();
        }
        index[key].Add(piece);
    }

    private static T checkIndex<T>(Dictionary<string, List<T>> index, int x, int z, T current) where T : class
    {
        List<T> pieces;
        if (!index.TryGetValue(x + "," + z, out pieces))
        {
            return null;
        }
        // When pieces overlap in a cell, the wheel keeps its current piece rather than jumping to
        // the first piece registered there.
        if (current != null && pieces.Contains(current))
        {
            return current;
        }
        return pieces[0];
    }

    public virtual void addViaIndex(int x, int z, Railway via)
    {
        addIndex(vias, x, z, via);
    }

    public virtual void addRoadIndex(int x, int z, Road road)
    {
        addIndex(roads, x, z, road);
    }

    public virtual Railway checkViaIndex(int x, int z, GameObject wheel, Railway current)
    {
        Railway via = checkIndex(vias, x, z, current);
        // Nothing fires while the piece stays the same. Moving into an empty cell gives only an
        // exit, and moving out of one gives only an enter.
        if (via != current)
        {
            if (current != null) current.OnTriggerExitNew(wheel);
            if (via != null) via.OnTriggerEnterNew(wheel);
        }
        return via;
    }

    public virtual Road checkRoadIndex(int x, int z, GameObject wheel, Road current)
    {
        Road road = checkIndex(roads, x, z, current);
        if (road != current)
        {
            if (current != null) current.OnTriggerExitNew(wheel);
            if (road != null) road.OnTriggerEnterNew(wheel);
        }
        return road;
    }
}

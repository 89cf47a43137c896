/*
 * Static language index constants, with LANG_EN as 0, plus a demo string.
 */
using System;
using UnityEngine;

[Serializable]
public class Tutorial : MonoBehaviour
{
    public static int LANG_EN;
    public static int LANG_ES = 1;
    public static string demo = "camión";
}

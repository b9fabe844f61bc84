/*
 * Serializable holder of one float value for each named plane part.
 */
using UnityEngine;
[System.Serializable]
public class ThePartLowestY
{
    public float PlaneBody;
    public float LeftWing;
    public float RightWing;
    public float Tail_H_L;
    public float Tail_H_R;
    public float Tail_V;

}
